/*
 * A controllable body of a player that can be frozen and can carry a flag; each new round
 * unfreezes it and returns it to where it stood at Start.
 */
using UnityEngine;
namespace Martian{
	public class PlayerEntity : MonoBehaviour {
		public Player player;
		public Flag flagAttached;
		public bool frozen;
		Vector3 startPos;

		void Start () {
			startPos = transform.position;
		}
		public void startFreezeMode(){
			frozen = true;
		}
		public void beginNextRound(){
			frozen = false;
			transform.position = startPos;
		}
	}
}
