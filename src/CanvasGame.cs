/*
 * Keeps the in-game HUD objects and lets game code show or hide panels, write both teams' kills,
 * flags and goals into the stats text, and toggle the pause menu.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Martian{
	public class CanvasGame : MonoBehaviour {
		public static CanvasGame s;
		public GameObject centeredReticle;
		public GameObject panelMoreGames;
		public GameObject panelHealthBar;
		public GameObject panelTeamInfo;
		public GameObject panelPause;
		public Text txtClock;
		public Text txtTeamStats;

		void Awake () {
			s = this;
		}
		public void showHealthBar(bool show){
			panelHealthBar.SetActive(show);
		}
		public void showPanelTeamInfo(bool show){
			panelTeamInfo.SetActive(show);
		}
		public void updateStats(){
			Game g = Game.s;
			txtTeamStats.text = "BLUE Kills:" + g.teamBlueKills + " Flags:" + g.teamBlueFlags + " Goals:" + g.teamBlueGoals
				+ "\nRED Kills:" + g.teamRedKills + " Flags:" + g.teamRedFlags + " Goals:" + g.teamRedGoals;
		}
		/// <summary>
		/// Each Esc flips the pause flag and makes the panel and the cursor follow it, so a second
		/// press undoes the first.
		/// </summary>
		public void userPressedEsc(){
			Game.s.pauseMenuVisible = !Game.s.pauseMenuVisible;
			panelPause.SetActive(Game.s.pauseMenuVisible);
			Game.s.setCursor(Game.s.pauseMenuVisible);
		}
	}
}
