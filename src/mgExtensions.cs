/*
 * Shorthands for UnityWebRequest: hasError is true when error is not empty, and text returns the
 * downloaded body.
 */
using UnityEngine;
using UnityEngine.Networking;
namespace Martian{
	public static class mgExtensions {
		public static bool hasError(this UnityWebRequest www){
			return !string.IsNullOrEmpty(www.error);
		}
		public static string text(this UnityWebRequest www){
			return www.downloadHandler.text;
		}
	}
}
