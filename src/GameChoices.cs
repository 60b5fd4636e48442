/*
 * Holds the player's choices; only the chosen map, whose name starts empty.
 */
using UnityEngine;
namespace Martian{
	public class GameChoices {
		public MapEntry chosenMap = new MapEntry();
	}
}
