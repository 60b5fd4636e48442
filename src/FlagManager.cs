/*
 * Drops both team flags with one reason, finding each flag by its object name.
 */
using UnityEngine;
namespace Martian{
	public class FlagManager : MonoBehaviour {
		public static FlagManager s;

		void Awake () {
			s = this;
		}
		public void dropAllFlags(string reason){
			GameObject.Find("flag-blue").GetComponent<Flag>().drop(reason);
			GameObject.Find("flag-red").GetComponent<Flag>().drop(reason);
		}
	}
}
