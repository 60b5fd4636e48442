/*
 * A map choice known by its name, which starts empty.
 */
using UnityEngine;
namespace Martian{
	public class MapEntry {
		public string name = "";
	}
}
