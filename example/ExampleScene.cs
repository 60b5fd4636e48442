// The host's part of a play level, as the Unity editor would load it: the web-server stand-in, the scene's
// objects with their components and settings, the lobby's login and room, and the client player.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Martian{
	/// <summary>
	/// Builds the level's objects in dependency order: Game before the CarCam whose Awake writes to
	/// Game.s, and the CarCam before the client player whose init points it at its car.
	/// </summary>
	public static class ExampleScene {
		/// <summary>
		/// Made once and kept across build calls, so later builds reuse the same server and point
		/// the settings host at its url again.
		/// </summary>
		public static GameWebServer server;

		/// <summary>A new object, inactive until its fields are set, as a scene's objects are before Awake.</summary>
		static GameObject make(string name, Transform parent = null){
			GameObject obj = new GameObject(name);
			obj.SetActive(false);
			obj.transform.parent = parent;
			return obj;
		}
		public static void build(){
			// reset empties the object list, so it must come before any object of the new level is
			// made.
			Host.reset();
			if(server == null){
				server = new GameWebServer();
			}
			GameData.s.settings.host = server.url;
			SceneManager.LoadScene("Arena");
			Game.isSinglePlayer = false;
			Game.netOff = false;

			GameObject camObj = new GameObject("Main Camera");
			camObj.tag = "MainCamera";
			camObj.AddComponent<Camera>();
			camObj.AddComponent<AudioSource>();
			foreach(string txtName in new[]{"infoTxt", "infoTxtBottom"}){
				GameObject txtObj = new GameObject(txtName);
				txtObj.transform.parent = camObj.transform;
				txtObj.AddComponent<TextMesh>();
				txtObj.AddComponent<Renderer>();
			}

			GameObject canvasObj = make("CanvasGame");
			CanvasGame canvas = canvasObj.AddComponent<CanvasGame>();
			canvas.centeredReticle = make("centeredReticle", canvasObj.transform);
			canvas.panelMoreGames = make("panelMoreGames", canvasObj.transform);
			canvas.panelHealthBar = make("panelHealthBar", canvasObj.transform);
			canvas.panelTeamInfo = make("panelTeamInfo", canvasObj.transform);
			canvas.panelPause = make("panelPause", canvasObj.transform);
			// These two texts have no parent, so they are active, and found by searches for Text,
			// from the moment they are made.
			canvas.txtClock = new GameObject("txtClock").AddComponent<Text>();
			canvas.txtTeamStats = new GameObject("txtTeamStats").AddComponent<Text>();
			canvasObj.SetActive(true);
			new GameObject("InputManager").AddComponent<InputManager>();

			// Game's fields are filled while its object is inactive, so they are in place before
			// its Awake and OnEnable, which AddComponent would otherwise run at once.
			GameObject gameObj = make("Game");
			Game game = gameObj.AddComponent<Game>();
			gameObj.AddComponent<GameManager>();
			gameObj.AddComponent<GameAudio>();
			game.isPlayLevel = true;
			game.snd_music = new AudioClip{ name = "music" };
			game.sndHitBlasts = new[]{ new AudioClip{ name = "blast1" }, new AudioClip{ name = "blast2" } };
			game.sndHitBlastMix = new[]{ new AudioClip{ name = "blastMix1" } };
			gameObj.SetActive(true);

			GameObject chatObj = make("Chat");
			mgChat chat = chatObj.AddComponent<mgChat>();
			chat.chatText = chatObj.AddComponent<Text>();
			chat.scrollRect = chatObj.AddComponent<ScrollRect>();
			chat.scrollRect.verticalScrollbar = chatObj.AddComponent<Scrollbar>();
			chat.inputField = chatObj.AddComponent<InputField>();
			chatObj.SetActive(true);
			new GameObject("Admin").AddComponent<Admin>();

			new GameObject("FlagManager").AddComponent<FlagManager>();
			// Blue's flag and base go to x = -100, then the sign flips, so red's stand at x = 100.
			float side = -100;
			foreach(string team in new[]{"blue", "red"}){
				GameObject flagObj = new GameObject("flag-" + team);
				flagObj.transform.position = new Vector3(side, 0, 0);
				flagObj.AddComponent<Flag>();
				GameObject baseObj = new GameObject("BaseTeam-" + team);
				baseObj.transform.position = new Vector3(side, 0, 0);
				baseObj.AddComponent<Base>();
				// Fireworks is made inactive and nothing here activates it, so its FinishBox wakes
				// only when activate is called.
				make("Fireworks", baseObj.transform).AddComponent<FinishBox>();
				side = -side;
			}
			new GameObject("SoccarBall").AddComponent<SoccarBall>();
			GameObject carCamObj = new GameObject("CarCam");
			carCamObj.AddComponent<CarCam>().arrowPointer = make("arrowPointer", carCamObj.transform);

			// Player.init copies formNickname and phpLogin's XP and level into the client player,
			// so the login state is set before addPlayer.
			phpLogin.isGuest = false;
			phpLogin.formLogin = "player1";
			phpLogin.formNickname = "Player1";
			phpLogin.loggedWithIP = "";
			PhotonNetwork.player.CustomProperties["login"] = phpLogin.formLogin;
			PhotonNetwork.player.CustomProperties["upgrades"] = "0000000";
			PhotonNetwork.CreateRoom("Room1");
			addPlayer("Player", true, 1, "blue");
		}
		/// <summary>A player as the network would spawn it; only the client's view is owned here.</summary>
		public static Player addPlayer(string name, bool isClient, int id, string teamName, bool isBot = false){
			GameObject playerObj = new GameObject(name);
			PhotonView view = playerObj.AddComponent<PhotonView>();
			if(!isClient){
				view.owner = new PhotonPlayer();
			}
			// NetPlayer is added before Player because Player.init fetches it with GetComponent.
			playerObj.AddComponent<NetPlayer>();
			Player player = playerObj.AddComponent<Player>();
			playerObj.AddComponent<HackOff>();
			playerObj.AddComponent<HackOffSpeed>();
			// id serves as both the photon id and the actor id.
			player.init(isClient, id, id, teamName, Game.chosenCarNum, isBot);
			return player;
		}
	}
}
