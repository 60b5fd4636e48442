/*
 * Shorthand that writes a message to the Unity log.
 */
using UnityEngine;
namespace Martian{
	public static class db {
		public static void log(string msg){
			Debug.Log(msg);
		}
	}
}
