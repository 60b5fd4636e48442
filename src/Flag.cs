/*
 * A team flag that remembers where it stood at Awake; drop detaches it from any carrier and sends
 * it back there.
 */
using UnityEngine;
namespace Martian{
	public class Flag : MonoBehaviour {
		public PlayerEntity ownerPentity;
		Vector3 startPos;

		void Awake () {
			startPos = transform.position;
		}
		public void drop(string reason){
			if(ownerPentity){
				ownerPentity.flagAttached = null;
			}
			ownerPentity = null;
			transform.position = startPos;
			print ("Flag dropped: " + reason);
		}
	}
}
