using UnityEngine;
using System.Text;
namespace Martian{
	public static class StringExtensions {
		// keeps printable ASCII and the characters in allowed
		public static string Clean(string text, string allowed){
			StringBuilder sb = new StringBuilder();
			foreach(char c in text){
				if((c >= ' ' && c <= '~') || allowed.IndexOf(c) >= 0){
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
