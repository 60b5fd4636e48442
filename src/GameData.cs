/*
 * One shared instance holding settings, choices and the preferred reticle, made when the class is
 * first used.
 */
using UnityEngine;
namespace Martian{
	public class GameData {
		public static GameData s = new GameData();
		public GameSettings settings = new GameSettings();
		public GameChoices choices = new GameChoices();
		public Sprite preferredReticle = null;
	}
}
