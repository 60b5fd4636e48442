/*
 * Covers per-player behaviour in the scene: the registry of players and the lookups by id, team,
 * flag and collider, starting an editor test player, floating damage numbers, and the HackOff and
 * HackOffSpeed checks. Those checks post reports and analyses to the test server, and the tests
 * read the posted forms, the count of requests, informed() messages, PlayerPrefs and the active
 * scene. A failing post is produced by appending "/nowhere" to the host, so that the server
 * answers 404.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Martian{
	public class PlayerTest : SceneTest {
		/// <summary>
		/// Adds a human on the red team with photon id 2 and login "p2", then steps a frame before
		/// returning it.
		/// </summary>
		Player other(){
			Player p = ExampleScene.addPlayer("P2", false, 2, "red");
			p.GetComponent<PhotonView>().owner.CustomProperties["login"] = "p2";
			frames(1);
			return p;
		}

		[Fact]
		public void registryFindsPlayers(){
			string log = "";
			g.OnOtherPlayerAdded.AddListener(p => log += "+" + p.name);
			g.OnOtherPlayerRemoved.AddListener(p => log += "-" + p.name);
			Player c = g.client, o = other(), bot = ExampleScene.addPlayer("Bot", false, 3, "blue", true);
			// The bot, added with id 3, is not found by photon id or actor id; only the client (1)
			// and P2 (2) are.
			Assert.Equal(new[]{c, o, null, null}, new[]{1, 2, 3, 9}.Select(g.getPlayerWithPhotonID));
			Assert.Equal(new[]{c, o, null}, new[]{1, 2, 3}.Select(g.getPlayerWithActorID));
			Assert.Equal(new[]{o, bot, c}, g.getAllPlayers());
			// Bots and the client are not counted as other humans, and the client's only team
			// enemy is the red P2.
			Assert.Equal(new[]{o, o}, g.getOtherHumanPlayers().Concat(g.getTeamEnemies(c)));
			GameObject.Find("flag-red").GetComponent<Flag>().ownerPentity = o.curEntity;
			Assert.Same(o.curEntity, g.getTeamFlagger("red"));
			var part = new GameObject("part");
			part.transform.parent = o.drivingCar.transform;
			var col = part.AddComponent<Collider>();
			var hit = new Collision{ transform = part.transform };
			// A collider on any child of the car resolves to its player, and passing true gives
			// null for the same part. The same holds for a Collision.
			Assert.Equal(new[]{o, null, o, null}, new[]{g.tryGetPlayer(col), g.tryGetPlayer(col, true), g.tryGetPlayer(hit), g.tryGetPlayer(hit, true)});
			g.removeOtherPlayer(o);
			// The added-player event fires for the bot too, and after P2 is removed two players
			// remain.
			Assert.Equal(("+P2+Bot-P2", 2), (log, g.getAllPlayers().Count));
		}

		[Fact]
		public void editorTestPlayerStartsSinglePlayerGame(){
			g.editorTestPlayerObj = new GameObject("Test");
			g.editorTestPlayerObj.transform.position = new Vector3(5, 0, 0);
			g.gameManager.singlePlayerTeam = TeamName.Red;
			g.startTestPlayer();
			// The spawn point moves to the test object's x of 5; the game runs offline and
			// single-player, with the client on the test object and on the team taken from
			// singlePlayerTeam.
			Assert.Equal((5f, true, true, g.editorTestPlayerObj, "red", GameState.Battle), (GameObject.Find("spawnPos_").transform.position.x, Game.netOff, Game.isSinglePlayer, g.client.gameObject, g.client.teamName, g.gameState));
		}

		[Theory]
		[InlineData(12.4f, "blue", "12", 1f)]
		[InlineData(-999999, "red", "(TeamMate)", .5f)]
		public void damageNumberRisesThenGoes(float dmg, string team, string txt, float red){
			g.client.teamName = team;
			g.informDmg(dmg, default, default);
			GameObject t = GameObject.Find("DmgTxt");
			float y = t.transform.position.y;
			frames(5);
			Assert.Equal(txt, t.GetComponent<TextMesh>().text);
			Assert.Equal(red, t.GetComponent<Renderer>().material.color.r);
			Assert.True(t.transform.position.y > y);
			runUntil(() => !t, 2);
		}

		[Fact]
		public void noDamageNumberWithoutClient(){
			g.client = null;
			g.informDmg(5, default, default);
			Assert.Null(GameObject.Find("DmgTxt"));
		}

		[Fact]
		public void speedingIsReportedOnce(){
			var b = ExampleScene.addPlayer("Bot", false, 3, "red", true).GetComponent<HackOff>();
			var h = g.client.GetComponent<HackOff>();
			h.maxSpeed = 10;
			// Each step moves the car by (1,1,1), about 1.73 units, until the client is reported.
			// The bot added above has lost its HackOff.
			runUntil(() => { g.client.drivingCar.tf.position += Vector3.one; return g.client.reported; }, 15);
			Assert.False(b);
			var f = posted("reportPlayer");
			Assert.Equal(("Speeding", "player1", "Player1", "Room1", "0000000", h.topAvgSpeed + "", null), (f["type"], f["reportLogin"], f["reportNickname"], f["room"], f["reportUpgrades"], f["reportSpeed"], f["chat"]));
			runFor(11);
			// Eleven more seconds bring no second report.
			Assert.Single(server.received, r => r.page == "reportPlayer");
		}

		[Theory]
		[InlineData(100, 15, 20)]
		[InlineData(1000, 0, 0)]
		public void firstSampleCountsATenthIgnoringTeleports(float dist, int min, int max){
			g.client.drivingCar.tf.position = new Vector3(dist, 0, 0);
			runFor(.6f);
			// A jump of 100 puts the first average between 15 and 20, while a jump of 1000 is
			// ignored and leaves 0.
			Assert.InRange(g.client.GetComponent<HackOff>().topAvgSpeed, min, max);
		}

		[Fact]
		public void cheatingReportCarriesChat(){
			mgChat.s.messages.AddRange(new[]{"a", "b"});
			var h = other().GetComponent<HackOff>();
			h.sendReport("cheating");
			h.sendReport("cheating");
			var f = posted("reportPlayer");
			// The chat field joins the kept lines newest first with no separator, so "a" and "b"
			// give "ba". The second call posts nothing.
			Assert.Equal(("cheating", "ba", "p2"), (f["type"], f["chat"], f["reportLogin"]));
			runUntil(() => informed().Contains("Thank You!"));
			Assert.Single(server.received, r => r.page == "reportPlayer");
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void analysisComesBackAndIsLogged(bool tank){
			if(tank){
				g.client.drivingCar.gameObject.AddComponent<RTCTankController>().wheelColliders_L = new[]{ new WheelCollider() };
			}
			other().GetComponent<HackOff>().analyze();
			var f = posted("analyzePlayer");
			Assert.Contains("Player1 ============\n GameObject: Car", f["analysis"]);
			Assert.Contains("proj.damage: 10", f["analysis"]);
			// The TANK section appears only when the car has an RTCTankController.
			Assert.Equal(tank, f["analysis"].Contains("==== TANK ===="));
			runUntil(() => informed().Contains("Analysis Logged!  Thank You!"));
		}

		[Theory]
		[InlineData(false, "** OOPS: Report Failed! **", "Thank You!")]
		[InlineData(true, "** OOPS: Analysis Failed! **", "Analysis Logged!  Thank You!")]
		public void refusedPostIsShownAndCanBeRetried(bool analysis, string fail, string ok){
			GameData.s.settings.host += "/nowhere";
			var h = other().GetComponent<HackOff>();
			System.Action send = analysis ? h.analyze : () => h.sendReport("cheating");
			send();
			// The 404 is shown as a failure, and once the host is restored the same call succeeds.
			runUntil(() => informed().Contains(fail));
			GameData.s.settings.host = server.url;
			send();
			runUntil(() => informed().Contains(ok));
		}

		[Theory]
		[InlineData("")]
		[InlineData("/nowhere")]
		public void speedHackSelfReportThenBanned(string path){
			PlayerPrefs.SetString("PL", "old");
			mgChat.s.AddMessage("hi");
			GameData.s.settings.host += path;
			var hs = g.client.GetComponent<HackOffSpeed>();
			hs.OnSpeedHackDetected();
			// The scene switches to Banned even when the post fails. A second detection sends
			// nothing more.
			runUntil(() => SceneManager.GetActiveScene().name == "Banned");
			hs.OnSpeedHackDetected();
			frames(10);
			if(path == ""){
				var f = posted("reportPlayer");
				// The stored login "old" is sent as previousLogin and then replaced by "player1".
				Assert.Equal(("SpeedHack", "player1", "old", "player1", "hi"), (f["type"], f["reportLogin"], f["previousLogin"], PlayerPrefs.GetString("PL"), f["chat"]));
				Assert.Single(server.received, r => r.page == "reportPlayer");
			}
		}
	}
}
