/*
 * Tests Game and phpLogin XP handling on a freshly built example scene: startup settings, water
 * level, full-screen resolution choice, level math, restored preferences, and saving XP either to
 * PlayerPrefs or by posting a "playerUpdate" form. Every test depends on the SceneTest constructor
 * clearing preferences and XP and rebuilding the scene, and on tests not running in parallel,
 * since Game.s, phpLogin and PlayerPrefs are static. Results that arrive later are awaited by
 * stepping frames through runUntil or posted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Martian{
	public class XpTest : SceneTest {
		[Fact]
		public void startUpReadsSettingsAndKeepsOnly16by9Modes(){
			Assert.Equal("1.0", Game.gameVersion);
			Assert.Equal(-20, Physics.gravity.y);
			Assert.Equal(-100000, g.waterY);
			Assert.NotNull(g.infoTxt);
			Assert.NotNull(g.infoTxtBottom);
			Assert.True(g.GetComponent<AudioSource>().isPlaying);
			// Only the 720 and 1080 heights are kept, and the stored value is an index plus one,
			// so 2 selects index 1, the 1080 mode.
			Assert.Equal(new[]{720, 1080}, g.screenResolutions.Select(r => r.height));
			Assert.Equal(2, PlayerPrefs.GetInt("ScreenResIndexPlusOne" + GameData.s.settings.title));
		}

		[Theory]
		[InlineData(true, 7)]
		[InlineData(false, 3)]
		public void waterLevelComesFromThePlanetOrTheWorld(bool hasPlanet, float expected){
			if(hasPlanet){
				new GameObject("Planet").AddComponent<mgPlanet>();
			}
			GameObject water = new GameObject("Water");
			water.transform.position = new Vector3(0, 3, 0);
			water.transform.localScale = new Vector3(7, 7, 7);
			GameObject level = new GameObject("Level");
			// Game is added while its object is inactive so that assignWaterY is already set when
			// activation runs its startup.
			level.SetActive(false);
			level.AddComponent<Game>().assignWaterY = water.transform;
			level.SetActive(true);
			Assert.Equal(expected, Game.s.waterY);
			Assert.True(Game.s.worldHasWater);
			if(hasPlanet){
				Assert.Equal(7, Game.s.planet.waterRadius);
			}
		}

		[Fact]
		public void savedScreenResolutionIsAppliedFullScreen(){
			// Index 0 is stored as 1 and gives the 1280x720 mode.
			g.setPlayerPreferredScreenResolutionIndex(1);
			g.applyPlayerPreferredScreenResolutionToFullScreen();
			Assert.Equal(1, PlayerPrefs.GetInt("ScreenResIndexPlusOne" + GameData.s.settings.title));
			Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));

			// a saved mode the display no longer has gives the largest; a display with no 16:9 mode keeps its own
			PlayerPrefs.SetInt("ScreenResIndexPlusOne" + GameData.s.settings.title, 3);
			ExampleScene.build();
			g.applyPlayerPreferredScreenResolutionToFullScreen();
			Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
			Resolution[] modes = Screen.resolutions;
			// With only a 1280x1024 mode listed, the result is still 1920x1080 full screen; the
			// finally block restores the list for later tests.
			Screen.resolutions = new[]{ new Resolution{ width = 1280, height = 1024 } };
			try{
				ExampleScene.build();
				Screen.fullScreen = false;
				g.applyPlayerPreferredScreenResolutionToFullScreen();
				Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
			}
			finally{
				Screen.resolutions = modes;
			}
		}

		[Fact]
		public void levelsAndUpgradeCosts(){
			// Worked: -5, 0 and 99 give level 0, 100 gives 1, 400 gives 2.
			Assert.Equal(new[]{0, 0, 0, 1, 2}, new[]{-5, 0, 99, 100, 400}.Select(Game.calcLevel));
			Assert.Equal(400, Game.calcXPNeededForLevel(2));
			// 150 XP is level 1, so reaching the next level takes 400.
			phpLogin.curXP = 150;
			phpLogin.updateXPstats();
			Assert.Equal(1, phpLogin.curLevel);
			Assert.Equal(400, Game.calcXPNeededForNextLevel());
			Assert.Equal(new[]{100, 300, 700}, new[]{0, 1, 2}.Select(Game.costForUpgrade));
		}

		[Fact]
		public void carChoiceAndVolumesComeBackOnTheNextStart(){
			g.setChosenCarNum(3);
			g.setMusicVol(.5f);
			g.setSfxVol(.25f);
			// Zeroing the static shows that build reads the car number back from PlayerPrefs.
			Game.chosenCarNum = 0;
			ExampleScene.build();
			Assert.Equal(3, Game.chosenCarNum);
			Assert.Equal((.5f, .25f), (g.musicVol, g.sfxVol));
			Assert.Equal(.5f, g.GetComponent<AudioSource>().volume);
		}

		[Fact]
		public void singlePlayerKeepsXpOnThisMachine(){
			Game.isSinglePlayer = true;
			g.updateAndSaveClientXP(50);
			Assert.Equal(50, PlayerPrefs.GetInt("xp"));
			ExampleScene.build();
			// Set again after build so the new ClientData loads the saved 50 into both curXP and
			// initXP.
			Game.isSinglePlayer = true;
			new ClientData();
			Assert.Equal((50, 50), (phpLogin.curXP, phpLogin.initXP));
		}

		[Fact]
		public void loggedInPlayerPostsXpAndKeepsItOnSuccess(){
			phpLogin.loggedWithIP = "ip-login";
			g.updateAndSaveClientXP(120);
			var form = posted("playerUpdate");
			Assert.Equal(("ip-login", "Player1", "120"), (form["login"], form["nickname"], form["xp"]));
			// Only the hash's length, six characters, is checked, not its value.
			Assert.Equal("120240".Length, form["hash"].Length);
			// initXP reaching 120 shows that the reply to the post was handled.
			runUntil(() => phpLogin.initXP == 120);
			Assert.True(g.client.savedClientXP);
		}

		[Theory]
		[InlineData(true, 50, "You must Login to save XP!")]
		[InlineData(false, 0, "...Please Wait...")]
		public void nothingIsSentForAGuestOrWithoutNewXp(bool guest, int xp, string message){
			phpLogin.isGuest = guest;
			g.updateAndSaveClientXP(xp);
			// Ten frames give a post time to appear; the empty received list proves none was sent.
			frames(10);
			Assert.Equal(new[]{message}, informed());
			Assert.Empty(server.received);
		}

		[Fact]
		public void failedSaveIsShown(){
			// The extra path makes the request fail, so initXP stays 0.
			GameData.s.settings.host += "/nowhere";
			g.updateAndSaveClientXP(10);
			runUntil(() => informed().Contains("** ERROR: Save Failed! **"));
			Assert.Equal(0, phpLogin.initXP);
		}

		[Fact]
		public void winningTeamEarnsTwiceAndOnlyOncePerRound(){
			// With a winning team set, 10 earned is saved as 20; the second save in the same round
			// leaves it at 20.
			g.client.addXPearned(10);
			g.winningTeam = "blue";
			g.saveClientXP();
			Assert.Equal(20, phpLogin.curXP);
			g.client.addXPearned(5);
			g.saveClientXP();
			Assert.Equal(20, phpLogin.curXP);
		}

		[Fact]
		public void clockText(){
			Assert.Equal("01:15", Game.getClockTxt(75.5f, false));
			// 75.5 seconds gives 01:15, and the true flag adds the hundredths, 50.
			Assert.Equal("01:15:50", Game.getClockTxt(75.5f, true));
			Assert.Equal("00:05:07", Game.getClockTxt(5.07f, true));
		}
	}
}
