/*
 * Loads stored preferences on construction: the car choice and both volumes, defaulting to 1, and
 * in single player the saved XP, which becomes both current and initial XP.
 */
using UnityEngine;
namespace Martian{
	public class ClientData {
		public ClientData(){
			Game.chosenCarNum = PlayerPrefs.GetInt("CarChoiceNum");
			Game.s.musicVol = PlayerPrefs.GetFloat("musicVol", 1);
			Game.s.sfxVol = PlayerPrefs.GetFloat("sfxVol", 1);
			if(Game.isSinglePlayer){
				phpLogin.curXP = PlayerPrefs.GetInt("xp");
				phpLogin.initXP = phpLogin.curXP;
				phpLogin.updateXPstats();
			}
		}
	}
}
