/*
 * Registers the two team bases by object name as Base.blue and Base.red; a base with any other
 * name registers nowhere.
 */
using UnityEngine;
namespace Martian{
	public class Base : MonoBehaviour {
		public static Base blue;
		public static Base red;
		public Vector3 pos{get{return transform.position;}}

		void Awake () {
			if(gameObject.name == "BaseTeam-blue"){
				blue = this;
			}
			else if(gameObject.name == "BaseTeam-red"){
				red = this;
			}
		}
	}
}
