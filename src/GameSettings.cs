/*
 * Game-wide configuration with defaults, reached through GameData.s.settings: version strings, the
 * host, title and php folder that phpLogin builds page URLs from, feature switches, tuning
 * coefficients and round times.
 */
using UnityEngine;
namespace Martian{
	public class GameSettings {
		public string photonVersion = "1.0";
		public string displayVersion = "1.0";
		public string title = "Martian";
		public string host = "";
		public string phpFolder = "php";
		public bool hasGarage = true;
		public bool isSoccarGame = false;
		public bool arrowPointerEnabled = true;
		public bool allowMoreGamesPanel = true;
		public bool showArrowOnlyFirstLevel = true;
		public float calcLevelDivider = 10;
		public float dmgDisplayCoef = 1;
		public float dmgInfoTxtScale = 1;
		public float editorTimePerRound = 60;
		public float totalTimePerRound = 180;
		public int costForUpgradeCoef = 100;
		public GameObject dmgTxtPrefab;
		public AudioClip startBattleSnd = null;
		public Sponsor targetSponsor = Sponsor.None;

		public GameSettings(){
			// blank placeholder for the damage-text art
			dmgTxtPrefab = new GameObject("DmgTxt");
			// Kept inactive, so neither this template nor a copy made from it shows until it is
			// set active.
			dmgTxtPrefab.SetActive(false);
			dmgTxtPrefab.AddComponent<TextMesh>();
			dmgTxtPrefab.AddComponent<Renderer>();
		}
	}
}
