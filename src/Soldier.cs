/*
 * The on-foot form of a player: a first-person flag and its body mesh.
 */
using UnityEngine;
namespace Martian{
	public class Soldier : MonoBehaviour {
		public bool inFirstPersonMode;
		public GameObject bodyMesh;
	}
}
