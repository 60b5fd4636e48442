// Stand-in for Photon PUN classic: offline, one process, where every client is this process. Rooms are
// created, joined and left as the lobby would do it, with OnCreatedRoom / OnJoinedRoom / OnLeftRoom sent
// to every MonoBehaviour; an RPC calls the [PunRPC] method of that name on the view's GameObject at once.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public enum PhotonTargets { All }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute {}

public class PhotonPlayer {
	public Hashtable CustomProperties = new Hashtable();
	public Hashtable customProperties{ get{return CustomProperties;} }
}

public class Room {
	public string Name{ get; }
	public string name{ get{return Name;} }
	public Hashtable CustomProperties = new Hashtable();
	public Room(string name){ Name = name; }
	public void SetCustomProperties(Hashtable propertiesToSet){
		foreach(DictionaryEntry e in propertiesToSet.Cast<DictionaryEntry>().ToList()){
			CustomProperties[e.Key] = e.Value;
		}
	}
}

public static class PhotonNetwork {
	public static Room room;
	public static PhotonPlayer player = new PhotonPlayer();
	public static bool isMasterClient;
	public static bool connected{ get{return room != null;} }

	public static void CreateRoom(string roomName){
		room = new Room(roomName);
		isMasterClient = true;
		Host.broadcast("OnCreatedRoom");
		Host.broadcast("OnJoinedRoom");
	}
	public static void JoinRoom(string roomName){
		room = new Room(roomName);
		isMasterClient = false;
		Host.broadcast("OnJoinedRoom");
	}
	public static void LeaveRoom(){
		room = null;
		isMasterClient = false;
		Host.broadcast("OnLeftRoom");
	}
}

public class PhotonView : UnityEngine.MonoBehaviour {
	public PhotonPlayer owner = PhotonNetwork.player;

	public void RPC(string methodName, PhotonTargets target, params object[] parameters){
		gameObject.call(methodName, parameters, typeof(PunRPC));
	}
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters){
		gameObject.call(methodName, parameters, typeof(PunRPC));
	}
}

namespace Photon{
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView{ get{return GetComponent<PhotonView>();} }
	}
}
