/*
 * The network side of a player: only the master client writes the game state into the room's
 * properties, and the chat RPC adds its message to the chat while ignoring the login and IP
 * arguments.
 */
using UnityEngine;
using System.Collections;
namespace Martian{
	public class NetPlayer : Photon.MonoBehaviour {
		public void updateGameStateRoomProp(GameState st){
			if(PhotonNetwork.isMasterClient){
				PhotonNetwork.room.SetCustomProperties(new Hashtable{{"gameState", (int)st}});
			}
		}
		[PunRPC]
		public void ReceiveProtectedChatMessage(string message, string login, string ipLogin){
			mgChat.s.AddMessage(message);
		}
	}
}
