/*
 * Plays whole rounds and their parts against the scene, with the clock, result pause and settings
 * shortened so that runUntil and runFor finish quickly. Each test then reads the game state, the
 * canvas texts, room custom properties, informed() messages, cursor and audio state, or the
 * CrazyGames events list. Between them the tests cover round flow, the winner rules, team stats,
 * flag capture, race finish, floating info text, hotkeys, cursor modes and hit sounds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Martian{
	public class MatchTest : SceneTest {
		CanvasGame c{ get{return CanvasGame.s;} }

		[Fact]
		public void roundEndsOnTheClockShowsResultsAndTheNextRoundStarts(){
			// The events list hangs off a static instance shared by every test, so it is cleared
			// before counting.
			var ev = CrazyGames.CrazyEvents.Instance.events;
			ev.Clear();
			GameData.s.settings.targetSponsor = Sponsor.CrazyGames;
			GameData.s.settings.totalTimePerRound = 1.5f;
			g.gameManager.resultsPause = .5f;
			var bob = ExampleScene.addPlayer("Bob", false, 2, "red");
			bob.nickname = "Bob";
			g.gameManager.startGame();
			frames(1);
			// One frame into the 1.5 s round the clock already reads 00:01.
			Assert.Equal((GameState.Battle, false, "00:01"), (g.gameState, g.cursorIsDefault, c.txtClock.text));
			Assert.True(c.panelHealthBar.activeSelf && c.panelTeamInfo.activeSelf && g.GetComponent<AudioSource>().isPlaying);
			g.addTeamKill(TeamName.Blue);
			g.client.addXPearned(10);
			bob.xpEarned = 20;
			// Blue has the only kill, so blue wins by kills. The client's 10 earned XP is saved as
			// 20 under the x2 bonus, and the results list Bob's 20 above it.
			runUntil(() => g.gameState == GameState.Results);
			g.endRound();
			Assert.Equal(new[]{"GameplayStart", "GameplayStop", "HappyTime"}, ev);
			Assert.True(GameObject.Find("BaseTeam-blue").transform.Find("Fireworks").gameObject.activeSelf);
			Assert.Equal((20, "BLUE Won most Kills! (x2 XP)\nBob  20\nPlayer1  10"), (phpLogin.curXP, g.infoTxt.text));
			runUntil(() => g.gameState == GameState.Battle);
			// The next round starts with kills, the room's blueKills, Bob's earned XP and the
			// client's saved-XP flag all reset.
			Assert.Equal((0, 0, 0, false), (g.teamBlueKills, PhotonNetwork.room.CustomProperties["blueKills"], bob.xpEarned, g.client.savedClientXP));
		}

		[Fact]
		public void startFirstRoundDuringBattleKeepsTheClock(){
			GameData.s.settings.totalTimePerRound = 1.5f;
			g.gameManager.startGame();
			runFor(.8f);
			// Called 0.8 s into a 1.5 s round, this does not restart the clock, which one frame
			// later reads 00:00.
			g.startFirstRound();
			frames(1);
			Assert.Equal("00:00", c.txtClock.text);
		}

		[Theory]
		[InlineData(1, 0, 0, 2, 0, 0, "red", "Team RED Wins!")]
		[InlineData(0, 0, 0, 1, 3, 0, "blue", "Team BLUE Wins!")]
		[InlineData(0, 0, 0, 0, 1, 0, "red", "RED Won most Kills!")]
		[InlineData(1, 1, 1, 1, 1, 1, "", "It's a TIE!")]
		public void winnerByFlagsThenGoalsThenKills(int rf, int bf, int rg, int bg, int rk, int bk, string team, string msg){
			(g.teamRedFlags, g.teamBlueFlags, g.teamRedGoals, g.teamBlueGoals, g.teamRedKills, g.teamBlueKills) = (rf, bf, rg, bg, rk, bk);
			// Rows trace the order: red wins on one flag despite blue's two goals; blue wins on
			// one goal despite red's three kills; kills decide only when flags and goals are
			// level; with all three level the result is a tie and the winning team is empty.
			g.endRound();
			Assert.Equal(team, g.winningTeam);
			Assert.StartsWith(msg, g.infoTxt.text);
		}

		[Fact]
		public void teamKillsAndGoalsAreCountedShownAndShared(){
			GameData.s.settings.isSoccarGame = true;
			int changed = 0;
			g.OnTeamStatsChanged.AddListener(() => changed++);
			g.addTeamKill(TeamName.Red);
			g.addTeamGoal(TeamName.Blue, g.client);
			Assert.Equal("BLUE Kills:0 Flags:0 Goals:1\nRED Kills:1 Flags:0 Goals:0", c.txtTeamStats.text);
			Assert.Equal(new object[]{0, 1, 1, 0, 0, 0}, new[]{"blueKills", "redKills", "blueGoals", "redGoals", "blueFlags", "redFlags"}.Select(k => PhotonNetwork.room.CustomProperties[k]));
			// One kill and one goal raise the event twice. Naming the scorer gives "Player1
			// Scored!" and moves the state to GoalWon.
			Assert.Equal((2, GameState.GoalWon, "Player1 Scored!"), (changed, g.gameState, informed().Single()));
			runUntil(() => g.gameState == GameState.Battle);
		}

		[Theory]
		[InlineData(true, false, true)]
		[InlineData(false, false, false)]
		[InlineData(true, true, false)]
		public void teamStatsGoToTheRoomOnlyFromTheMaster(bool master, bool single, bool written){
			PhotonNetwork.isMasterClient = master;
			Game.isSinglePlayer = single;
			g.addTeamGoal(TeamName.Red);
			// Stats are written to the room only by the master client outside single-player mode.
			// With no scorer given, the message names the team instead.
			Assert.Equal((written, "Red Scored!"), (PhotonNetwork.room.CustomProperties.ContainsKey("redKills"), informed().Single()));
		}

		[Fact]
		public void capturedFlagDropsFlagsAndBattleResumes(){
			var f = Object.FindObjectsOfType<Flag>();
			// Relies on FindObjectsOfType returning the blue flag first. The client carries red's
			// flag and Bob carries blue's.
			Flag blue = f[0], red = f[1];
			PlayerEntity me = g.client.curEntity, bob = ExampleScene.addPlayer("Bob", false, 2, "red").curEntity;
			(me.flagAttached, red.ownerPentity, bob.flagAttached, blue.ownerPentity) = (red, me, blue, bob);
			g.flagCaptured(me);
			Assert.Equal((1, GameState.FlagCaptured, null, (PlayerEntity)null), (g.client.flagsWon, g.gameState, red.ownerPentity, blue.ownerPentity));
			// 1.2 s after the capture the state is still FlagCaptured; it returns to Battle only
			// later.
			runFor(1.2f);
			Assert.Equal(GameState.FlagCaptured, g.gameState);
			runUntil(() => g.gameState == GameState.Battle);
		}

		[Fact]
		public void raceFinishGivesThePlaceAndItsXp(){
			Game.playMode = PlayMode.Race;
			Game.rankCount = 3;
			g.gameManager.startGame();
			// Starting a race resets rankCount from 3 to 0.
			Assert.Equal((GameState.Racing, 0), (g.gameState, Game.rankCount));
			g.startGameState(GameState.FinishRace);
			Assert.Equal((true, 1), (g.client.curEntity.frozen, g.client.rankWon));
			Assert.Contains("Player1", g.infoTxt.text);
			g.saveClientXP();
			g.inform("x");
			frames(2);
			// The first place is worth 60 saved XP. The "x" sent after the finish is not left in
			// informed() two frames later.
			Assert.Equal((60, 0), (phpLogin.curXP, informed().Length));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void informShowsAShrinkingCopyOnce(bool bottom){
			(bottom ? g.informBottom : (System.Action<string, float>)g.inform)("Hi", .5f);
			// Repeating the same text adds no second copy, so exactly one informTxt object exists.
			g.inform("Hi");
			var o = GameObject.FindGameObjectsWithTag("informTxt").Single();
			Assert.Equal((bottom ? "infoTxtBottom" : "infoTxt", "Hi"), (o.name, o.GetComponent<TextMesh>().text));
			// The copy shrinks below a scale of 0.3 and is then destroyed; showInfoTxt clears the
			// text on its own.
			runUntil(() => o.transform.localScale.x < .3f);
			runUntil(() => !o);
			g.showInfoTxt("Hi", .2f);
			runUntil(() => g.infoTxt.text == "");
		}

		[Fact]
		public void escapeAndMKeysUnlessChatting(){
			// Escape, then M twice, toggles the audio off and back on. Return then focuses the
			// chat, so the last Escape and M leave the pause panel open and the volume at 1.
			foreach(var k in new[]{KeyCode.Escape, KeyCode.M, KeyCode.M, KeyCode.Return, KeyCode.Escape, KeyCode.M}){
				Host.pressKey(k);
				frames(2);
				if(k == KeyCode.M){
					Assert.Equal(new[]{AudioListener.volume == 0 ? "Audio Off" : "Audio On"}, informed());
				}
			}
			Assert.Equal((true, 1f), (c.panelPause.activeSelf, AudioListener.volume));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void cursorFollowsReticleInACar(bool reticle){
			var tex = new Texture2D(32, 32);
			if(reticle){
				GameData.s.preferredReticle = new Sprite{ texture = tex };
			}
			// false selects car mode: the cursor is unlocked, the centred reticle is hidden and
			// the reticle sprite becomes the cursor, with its hotspot at the middle (32 / 2 = 16
			// on each axis). Without a reticle the system cursor is used with a zero hotspot.
			g.setCursor(false);
			Assert.Equal((CursorLockMode.None, false, reticle ? tex : null), (Cursor.lockState, c.centeredReticle.activeSelf, Cursor.texture));
			Assert.Equal(reticle ? new Vector2(16, 16) : Vector2.zero, Cursor.hotspot);
			g.setCursor(true);
			Assert.Equal((null, CursorLockMode.None, InputManager.Device.MouseKeyboard), (Cursor.texture, Cursor.lockState, InputManager.s.curDevice));
			g.cursorHover = tex;
			Game.setCursorHover(true);
			Assert.Same(tex, Cursor.texture);
			Game.setCursorHover(false);
			Assert.Null(Cursor.texture);
		}

		[Fact]
		public void hitBlastPlaysABlastAndQuieterMix(){
			var src = g.cam.GetComponent<AudioSource>();
			g.playRandomSoundtype(SoundType.HitBlast, src);
			Assert.Contains(src.played[0].clip, g.sndHitBlasts);
			// The second sound is the first mix clip, played at a quarter of full volume.
			Assert.Equal((g.sndHitBlastMix[0], .25f), src.played[1]);
		}
	}
}
