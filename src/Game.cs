/*
 * Central scene singleton for a team vehicle-and-soldier arena game, reached everywhere through
 * the static field s. It holds match configuration and per-round team scores, and it drives the
 * match through setGameState, which every round transition (startFirstRound, endRound, flag and
 * goal events) funnels into. It also owns cursor and reticle mode, floating on-screen messages and
 * damage numbers, the music source, 16:9 screen-resolution preferences, and the player registry
 * (client plus otherPlayers). At the end of a round it awards and saves XP, locally for single
 * player or by an HTTP post otherwise. Awake must run before other scripts read Game.s or the
 * static version and map fields.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Martian{
	public class Game : MonoBehaviour {
		/// <summary>
		/// Event type that carries the Player that was added or removed, used by OnOtherPlayerAdded
		/// and OnOtherPlayerRemoved.
		/// </summary>
		public class OtherPlayerEvent : UnityEvent<Player>{}
		/// <summary>
		/// Raised by updateTeamStats after every kill, flag or goal counter change, after the
		/// canvas has been refreshed.
		/// </summary>
		[System.NonSerialized]
		public UnityEvent OnTeamStatsChanged = new UnityEvent();

		/// <summary>
		/// Raised by addOtherPlayer and removeOtherPlayer with the affected player, after the list
		/// has already been changed.
		/// </summary>
		[System.NonSerialized]
		public Game.OtherPlayerEvent OnOtherPlayerAdded = new Game.OtherPlayerEvent();
		[System.NonSerialized]
		public Game.OtherPlayerEvent OnOtherPlayerRemoved = new Game.OtherPlayerEvent();

		/// <summary>
		/// Starts as an empty lambda so setGameState can invoke it without a null check; listeners
		/// attach with +=, and because it is static they outlive a scene reload.
		/// </summary>
		public static Action<GameState> OnGameStateChanged = (GameState) => { };

		public static bool isWebBuild = false;
		public bool allowMusicInEditor = true;
		public static bool inEditorTestMapMode = false;
		public bool flagCapturesDropBothFlags = true;
		public float superTurboCoef = 1.2f;
		public static bool isSinglePlayer = false;
		public static string returnToLobbyState = "";
		public float carHandlingCoef = 1;
		public float slowerOffroadCoef = .995f;
		public bool carsCanGrabFlag = true;
		public static float xpCoef = 1;
		public static bool chatEnabled = true;
		public static bool carPickupEnabled = false;
		public float assignGravity = -20;
		public bool resetCarOnRoadOnly = true;
		public static int curMapLevelNum = 0;
		public static string login = "";
		public static int curRank = 0;
		/// <summary>
		/// Reset to 0 when the Racing state starts.
		/// </summary>
		[System.NonSerialized]
		public static int rankCount = 0;
		public static int totalRacers = 6;
		public static string gameVersion;
		public static string displayVersion;
		public static bool netOff = false;
		public static bool upgradesEnabled = true;
		public static int chosenCarNum = 0;
		public static int curPlayerLevel = 0;
		public static float playerOptimizeDist = 0f;
		public static int qualityLevel = 5;
		public static int totalUpgrades = 7;
		/// <summary>
		/// Upgrade slot indices 0 to 6, one for each of the totalUpgrades (7) slots.
		/// </summary>
		public static int kSpeed = 0;
		public static int kGunDamage = 1;
		public static int kGunRecharge = 2;
		public static int kShield = 3;
		public static int kShieldRecharge = 4;
		public static int kTurbo = 5;
		public static int kTurboRecharge = 6;
		/// <summary>
		/// Compared against the kPhase constants below; setGameState's Racing case hides the clock
		/// and rank text when it equals kPhaseFreeRoam.
		/// </summary>
		public static int chosenPhase = 1;
		public static int kPhaseFinishFirst = 1;
		public static int kPhaseKillAll = 2;
		public static int kPhaseKillBoss = 3;
		public static int kPhaseFreeRoam = 4;
		/// <summary>
		/// Number of build scenes before the first map, recomputed in Awake as 2 when the settings
		/// have a garage and 1 otherwise; it turns a scene build index into a map number.
		/// </summary>
		public static int offsetLevelNum = 2;
		public static int mainMenuNum = 1;
		public static float maxDistToTrack = 250f;
		public static float xpEarnedForKillingFlagHolderCoef = 2f;
		public static bool curChoiceLocked = false;
		public static bool hasPressedJump = false;
		[System.NonSerialized]
		public UnityEngine.GameObject editorTestPlayerObj;
		public bool startInEditorTestMapMode;
		/// <summary>
		/// Singleton set in Awake; the latest Game to wake replaces any previous one.
		/// </summary>
		public static Game s;
		[System.NonSerialized]
		public bool isChatFocused;
		/// <summary>
		/// Overwritten in Awake: the water height or planet water radius when water exists,
		/// otherwise -100000, so comparisons against it are always false in dry worlds.
		/// </summary>
		[System.NonSerialized]
		public float waterY = -999999f;
		public float bulletWaterDepth = 1;
		[System.NonSerialized]
		public Camera cam;
		public bool hasSculptableTerrain;
		public Resolution[] screenResolutions;
		public Transform assignWaterY;
		[System.NonSerialized]
		public GameManager gameManager;
		[System.NonSerialized]
		public GameObject winningBase;
		[System.NonSerialized]
		public bool isInGarage;
		[System.NonSerialized]
		public bool isInLobby;
		[System.NonSerialized]
		public Vector2 screenCenter;
		public bool isSlowerOffroad;
		public bool jetsCanGrabFlag;
		public float assignMaxDistToTrack;
		[System.NonSerialized]
		public bool worldHasWater;
		/// <summary>
		/// Frame counters incremented in Update (play levels only) and FixedUpdate; they only count
		/// frames and are never reset.
		/// </summary>
		[System.NonSerialized]
		public int cFrame;
		[System.NonSerialized]
		public int cFrameFixed;
		public Texture2D cursorHover;
		/// <summary>
		/// Static copies of the inspector values assignPlayMode and assignArenaMode, taken in Awake
		/// so other code can read them without an instance.
		/// </summary>
		public static PlayMode playMode;
		public PlayMode assignPlayMode;
		public static ArenaMode arenaMode;
		public ArenaMode assignArenaMode;
		[System.NonSerialized]
		public GameState gameState;
		public bool isPlayLevel = false;
		public bool dbFinish = false;
		public bool inAuthoring = false;
		public bool generateMarkers = false;
		[System.NonSerialized]
		public int trackNum;
		[System.NonSerialized]
		public int unlockLevel;
		/// <summary>
		/// Lowercase team name ("red" or "blue") of the last goal scorer or round winner, or empty
		/// for none or a tie; saveClientXP compares it with client.teamName.
		/// </summary>
		[System.NonSerialized]
		public string winningTeam = "";
		/// <summary>
		/// Backing field for client; assign through the property so hasClient stays in step.
		/// </summary>
		Player _client;
		/// <summary>
		/// Remote humans and bots only; the local client is kept separately in client. Created in
		/// Awake.
		/// </summary>
		[System.NonSerialized]
		public List<Player> otherPlayers;
		public FinishBox finishBox;
		[System.NonSerialized]
		public bool paused;
		[System.NonSerialized]
		GameObject screen_bg;
		[System.NonSerialized]
		GameObject screen_Continue;
		GameObject screen_finish;
		GameObject screen_finish_completed;
		public GameObject screen_inst;
		[System.NonSerialized]
		public TextMesh infoTxt;
		[System.NonSerialized]
		public TextMesh infoTxtBottom;
		[System.NonSerialized]
		public TextMesh txt_rank;
		[System.NonSerialized]
		public double lapTime;
		[System.NonSerialized]
		public double startTime;
		[System.NonSerialized]
		public double startTimeRaceCountdown;
		[System.NonSerialized]
		public double elapsedTime;
		[System.NonSerialized]
		public double curTimeLeft;
		[System.NonSerialized]
		public double prevTimeLeft;
		[System.NonSerialized]
		public double beganTimeLeft;
		public Paths paths;
		[System.NonSerialized]
		public CarCam carCam;
		AudioSource src_music;
		AudioSource src_ambient;
		public AudioClip snd_music;
		public float musicVol = 1;
		public float sfxVol = 1;
		public AudioClip snd_ambient;
		public bool loopMusic = true;
		public bool cursorIsDefault = true;
		[System.NonSerialized]
		public bool gameActive;
		/// <summary>
		/// Per-round team counters, zeroed in beginNextRound, mirrored to Photon room properties by
		/// updateTeamStats and compared in the Results state to pick a winner.
		/// </summary>
		[System.NonSerialized]
		public int teamRedKills;
		[System.NonSerialized]
		public int teamRedFlags;
		[System.NonSerialized]
		public int teamBlueKills;
		[System.NonSerialized]
		public int teamBlueFlags;
		[System.NonSerialized]
		public int teamRedGoals;
		[System.NonSerialized]
		public int teamBlueGoals;
		/// <summary>
		/// Text of the inform message now on screen; inform ignores a request with the same text
		/// until this is cleared to "" when the message finishes.
		/// </summary>
		public string lastInformMsg = "";
		[System.NonSerialized]
		public int countdownToNextRound;
		[System.NonSerialized]
		public GameObject turboMeter;
		[System.NonSerialized]
		public UnityEngine.Camera weaponCam;
		[System.NonSerialized]
		public Transform infantryCam;
		[System.NonSerialized]
		public Transform ragCam;
		[System.NonSerialized]
		public mgPlanet planet;
		[System.NonSerialized]
		public bool hasPlanet;
		[System.NonSerialized]
		public GameAudio gaudio;
		[System.NonSerialized]
		public bool pauseMenuVisible;
		public bool fullscreenBtnEnabled;

		/// <summary>
		/// Derived only from isSinglePlayer, so startTestPlayer setting isSinglePlayer also makes
		/// this false.
		/// </summary>
		public static bool isMultiplayer{ get{return !isSinglePlayer;}}
		/// <summary>
		/// World distance between the blue and red Base positions; both Base.blue and Base.red must
		/// exist when it is read.
		/// </summary>
		public float distBetweenBases{get{return Vector3.Distance(Base.blue.pos, Base.red.pos);}}

		public bool hasClient{get;set;}
		/// <summary>
		/// Setting client also sets hasClient, which setCursor and setGameState check before
		/// touching the client.
		/// </summary>
		public Player client
		{
			get{return _client;}
			set{_client = value; 
				hasClient = _client!=null; 
			}
		}

		/// <summary>
		/// for now, this is same as selecting the default screen resolution, as the UI settings with selecting another resolution are not written
		/// but it may be able to save the user desired resolution in the future
		/// </summary>
		[System.NonSerialized]
		public int playerPreferredScreenResolutionIndexPlusOne = 0;

		/// <summary>
		/// Chooses between the system cursor, a custom reticle texture and a locked hidden cursor,
		/// then derives visibility, the centered reticle and the active input device from the
		/// resulting lock state. toDefault is also stored in cursorIsDefault.
		/// </summary>
		public void setCursor(bool toDefault){
			cursorIsDefault = toDefault;
			/// If there is a game set and no preferred reticle set
			/// Use System Cursor
			if((s != null && GameData.s.preferredReticle == null) || (hasClient && !client.isInCar)){
				UnityEngine.Cursor.visible = toDefault;
				UnityEngine.Cursor.SetCursor(null , Vector2.zero, CursorMode.Auto);
				UnityEngine.Cursor.lockState = CursorLockMode.None;
			}
			/// Customer Reticle there
			else if (!toDefault){
				if(s){
					// With a soldier on foot the pointer is locked, and aiming is drawn by the
					// weapon rather than a cursor texture.
					if(s.client && s.client.soldier && !s.client.isInCar ){
						//Here we hide it from UI and only display it in desired weapon in Soldier scirpt
						Cursor.lockState = CursorLockMode.Locked;
					}
					else{
						Cursor.lockState = CursorLockMode.None;
						Texture2D cursorTexture = GameData.s.preferredReticle.texture;
						// The hotspot uses width/2 on both axes, so the reticle is centered only
						// for square textures; for example a 64-pixel texture gets hotspot (32,
						// 32).
						Cursor.SetCursor(cursorTexture , Vector2.one*(cursorTexture.width/2f), CursorMode.Auto);
					}     
				}
			}
			/// In other cases, set cursor to default
			else{
				UnityEngine.Cursor.SetCursor(null , Vector2.zero, CursorMode.Auto);
				UnityEngine.Cursor.lockState = CursorLockMode.None;
			}
			/// current logic set to display center reticle only when the cursor cannot be freely moved
			if (CanvasGame.s && CanvasGame.s.centeredReticle) CanvasGame.s.centeredReticle.SetActive(Cursor.lockState == CursorLockMode.Locked); //Show only in Locked Cursor with custom cursor
			Cursor.visible = Cursor.lockState != CursorLockMode.Locked; //Hide in Locked Cursor
			// A visible cursor is taken to mean mouse-and-keyboard play and a locked one gamepad
			// play, so every setCursor call also switches the input device.
			if (InputManager.s) InputManager.s.curDevice = Cursor.visible ? InputManager.Device.MouseKeyboard : InputManager.Device.Gamepad;
		}

		/// <summary>
		/// Uses the hover texture only when a Game instance exists; leaving hover restores the
		/// system cursor and ignores any custom reticle set by setCursor.
		/// </summary>
		public static void setCursorHover(bool isHovering){
			if(isHovering){
				if(s){
					UnityEngine.Cursor.SetCursor(s.cursorHover, Vector2.zero, CursorMode.Auto);
				}
			}
			else{
				UnityEngine.Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
		}

		/// <summary>
		/// Sets the singleton before anything else, reads version strings from GameData, detects
		/// the Garage and Lobby scenes, caches components, resolves the water level and gravity,
		/// starts music and computes the current map number. GameData.s and Camera.main must
		/// already exist.
		/// </summary>
		void Awake () {
			s = this;
			cam = Camera.main;
			new ClientData();
			gameVersion = GameData.s.settings.photonVersion;
			displayVersion = GameData.s.settings.displayVersion;

			// The speed-hack detector from the anti-cheat library is stopped whenever a scene with
			// a Game loads.
			CodeStage.AntiCheat.Detectors.SpeedHackDetector.StopDetection();
			isInGarage = SceneManager.GetActiveScene().name == "Garage";
			isInLobby = SceneManager.GetActiveScene().name == "Lobby";
			if(CanvasGame.s){
				CanvasGame.s.gameObject.SetActive(true);
			}
			gaudio = GetComponent<GameAudio>();
			planet = FindObjectOfType<mgPlanet>();
			hasPlanet = planet != null;
			// Water counts only when the marker transform is assigned and active; on a planet its
			// y scale is used as the water sphere radius and handed to the planet, otherwise its
			// world y is the flat water height.
			if(assignWaterY != null && assignWaterY.gameObject.activeSelf){
				worldHasWater = true;
				if(hasPlanet){
					waterY = assignWaterY.localScale.y;
					planet.waterRadius = waterY;
				}
				else{
					waterY = assignWaterY.position.y;
				}
			}
			else{
				waterY = -100000;
			}
			if(cam.transform.Find("infoTxt")){
				infoTxt = cam.transform.Find("infoTxt").GetComponent<TextMesh>();

			}
			if(cam.transform.Find("infoTxtBottom")){
				infoTxtBottom = cam.transform.Find("infoTxtBottom").GetComponent<TextMesh>();
			}
			gameManager = GetComponent<GameManager>();
			otherPlayers = new List<Player>();

			// Gravity points straight down with magnitude assignGravity; the default -20 gives a
			// downward pull of 20.
			Physics.gravity = Vector3.up * this.assignGravity;
			playMode = assignPlayMode;
			arenaMode = assignArenaMode;
			// Music plays in builds and in the editor only if allowMusicInEditor is set; src_music
			// stays null otherwise, and the music code elsewhere checks for that.
			if(snd_music){
				if(!Application.isEditor || allowMusicInEditor){
					src_music = gameObject.AddComponent<AudioSource>();
					src_music.GetComponent<AudioSource>().clip = snd_music;
					src_music.GetComponent<AudioSource>().volume = musicVol;
					src_music.loop = loopMusic;
					src_music.GetComponent<AudioSource>().Play();
				}
			}
			offsetLevelNum = GameData.s.settings.hasGarage ? 2 : 1;
			// For example, with a garage (offset 2) and loaded scene index 4, curMapLevelNum
			// becomes 2.
			curMapLevelNum = Application.loadedLevel - offsetLevelNum;
			
			initScreenResolutions();
		}
		
		/// <summary>
		/// Menu-type scenes start with the default cursor; play levels leave cursor control to the
		/// game-state changes.
		/// </summary>
		void Start(){
			if(!isPlayLevel){
				s.setCursor(true);
			} 
		}
		/// <summary>
		/// Editor test path: spawns the preset test object as an offline single-player client and
		/// starts the game right away. A spawn marker is created at the test object's position
		/// before the Player component is added.
		/// </summary>
		public void startTestPlayer(){
			GameObject spawnObj = new GameObject("spawnPos_");
			spawnObj.transform.position = editorTestPlayerObj.transform.position;
			netOff = true;
			isSinglePlayer = true;
			inEditorTestMapMode = startInEditorTestMapMode;
			// client must be assigned before init and startGame so hasClient is true when
			// setGameState waits for it.
			client = editorTestPlayerObj.AddComponent<Player>();
			client.init(true, 0, 0, gameManager.singlePlayerTeam.ToString().ToLower(), chosenCarNum, false);
			gameManager.startGame();
		}

		/// <summary>
		/// Filter Screen Resolutions With width/height = 16/9 (with minor float precision error)
		/// I assumes most players uses 16/9 monitors, so not including 16/10 and other resoultions in the list
		/// also, here only keep unique resolution, and does not check the refresh rate, as Unity Player should be fine playing cross refresh rates.
		/// </summary>
		private void initScreenResolutions()
        {
			// Keeps modes whose aspect ratio is within 0.001 of 16:9; 1920x1080 (1.7778) passes,
			// 1920x1200 (1.6) does not. Every matching mode is kept, including ones that differ
			// only in refresh rate.
			List<Resolution> list = new List<Resolution>();
			foreach (Resolution screenResolution in Screen.resolutions)
			{
				if (Mathf.Abs((float)screenResolution.width / screenResolution.height - 16f/9f) < 0.001f)
				{
					list.Add(screenResolution);
				}
			}
			screenResolutions = list.ToArray();

			// The index is stored plus one because PlayerPrefs.GetInt returns 0 for a missing key,
			// so 0 always means no choice.
			int preferredScreenResolutionIndexPlusOne = PlayerPrefs.GetInt("ScreenResIndexPlusOne" + GameData.s.settings.title);
			// A missing or out-of-range stored value is replaced by the last filtered entry (index
			// Length-1 stored as Length); when no 16:9 mode exists this stores 0.
			if (preferredScreenResolutionIndexPlusOne == 0 || preferredScreenResolutionIndexPlusOne > screenResolutions.Length){
				setPlayerPreferredScreenResolutionIndex(screenResolutions.Length);
			}
			else{
				playerPreferredScreenResolutionIndexPlusOne = preferredScreenResolutionIndexPlusOne;
			}
		}
        /// <summary>
        /// Stores the choice both in memory and in PlayerPrefs under a key suffixed with the game
        /// title, so different titles keep separate preferences.
        /// </summary>
        public void setPlayerPreferredScreenResolutionIndex(int resIndexPlusOne)
        {
			playerPreferredScreenResolutionIndexPlusOne = resIndexPlusOne;
			PlayerPrefs.SetInt("ScreenResIndexPlusOne" + GameData.s.settings.title, resIndexPlusOne);
		}
        /// <summary>
        /// Turns the stored one-based index back into an entry of screenResolutions and applies it
        /// fullscreen; stored value 3 uses screenResolutions[2].
        /// </summary>
        public void applyPlayerPreferredScreenResolutionToFullScreen()
        {
			if (playerPreferredScreenResolutionIndexPlusOne == 0){
				Screen.fullScreen = true; //no 16:9 mode to apply, so go to fullscreen at the current resolution
				return;
			}
            Screen.SetResolution(s.screenResolutions[playerPreferredScreenResolutionIndexPlusOne-1].width,
				s.screenResolutions[playerPreferredScreenResolutionIndexPlusOne - 1].height,
				true); //go to fullscreen mode after applying resolution
        }
		/// <summary>
		/// Splits text on \n and strips \r, so CRLF and LF files give the same lines; a trailing
		/// newline leaves a final empty entry.
		/// </summary>
		List<string> getListForTxt(TextAsset txtAsset){
			string fileTxt = txtAsset.text;
			List<string> lines = new List<string>(fileTxt.Split('\n'));
			for(int i=0; i<lines.Count; i++){
				lines[i] = lines[i].Replace("\r", "");
			}
			return lines;
		}
		/// <summary>
		/// Shows text on the camera's infoTxt and schedules clearInfoTxt by name after dur seconds;
		/// infoTxt must have been found in Awake.
		/// </summary>
		public void showInfoTxt(string txt, float dur){
			infoTxt.text = txt;
			Invoke("clearInfoTxt", dur);
		}
		public void clearInfoTxt(){
			infoTxt.text = "";
		}
		public void updateQualityLevel(int newLevel){
			qualityLevel = newLevel;
		}
		/// <summary>
		/// Level is floor(sqrt(xp)/divider); with a divider of 10, 2500 XP gives sqrt 50, so level
		/// 5, and any xp of 0 or less gives level 0.
		/// </summary>
		public static int calcLevel(int _xp){
			return _xp<=0 ? 0 : Mathf.FloorToInt(Mathf.Sqrt(_xp)/GameData.s.settings.calcLevelDivider);
		}
		public static int calcXPNeededForNextLevel(){
			return calcXPNeededForLevel(calcLevel(phpLogin.xp)+1);
		}
		/// <summary>
		/// Inverse of calcLevel: with a divider of 10, level 6 needs (6*10)^2 = 3600 XP.
		/// </summary>
		public static int calcXPNeededForLevel(int _level){
			return Mathf.FloorToInt(Mathf.Pow(_level*GameData.s.settings.calcLevelDivider, 2));
		}
		/// <summary>
		/// Persists the car choice under "CarChoiceNum" and refreshes XP stats, which may depend on
		/// the chosen car.
		/// </summary>
		public void setChosenCarNum(int curChosenNum){
			chosenCarNum = curChosenNum;
			PlayerPrefs.SetInt("CarChoiceNum", chosenCarNum);
			phpLogin.updateXPstats();
		}
		
		/// <summary>
		/// Cost is coef*(2^(level+1)) - coef, so levels 0, 1, 2 cost 1, 3 and 7 times the
		/// coefficient.
		/// </summary>
		public static int costForUpgrade(int upgradeLevel){
			return GameData.s.settings.costForUpgradeCoef*Mathf.FloorToInt(Mathf.Pow(2, (upgradeLevel+1)))-GameData.s.settings.costForUpgradeCoef;
		}
		/// <summary>
		/// Coroutine for a floating message: it clones the top or bottom text template, holds it,
		/// then shrinks and fades it out. Only one message exists at a time, since every object
		/// tagged informTxt is destroyed first. The colour argument is not applied.
		/// </summary>
		public IEnumerator inform(string txt, float dur, Color clr, bool informBottom){
			if(gameState == GameState.FinishRace){
				yield break;
			}
			// Repeating the text already on screen is ignored so rapid duplicate events do not
			// restart the animation.
			if(lastInformMsg == txt){
				yield break;
			}
			lastInformMsg = txt;
			float bottomY = .3f;
			GameObject[] infoTxts = GameObject.FindGameObjectsWithTag("informTxt");
			foreach(GameObject gObj in infoTxts){
				Destroy(gObj);
			}
			TextMesh informTxt;
			if(informBottom){
				// The clone is placed at the template, moved down 0.3 in local space, put under
				// the same parent as infoTxt and halved in scale.
				informTxt = Instantiate(infoTxtBottom, infoTxtBottom.transform.position, infoTxtBottom.transform.rotation);
			}
			else{
				informTxt = Instantiate(infoTxt, infoTxt.transform.position, infoTxt.transform.rotation);
			}
			informTxt.gameObject.layer = LayerMask.NameToLayer("UI");
			Vector3 pos = informTxt.transform.localPosition;
			pos.y -= bottomY;
			informTxt.transform.localPosition = pos;
			informTxt.transform.parent = infoTxt.transform.parent;
			informTxt.gameObject.SetActive(true);
			informTxt.transform.localScale = new Vector3(.5f,.5f,.5f);
			informTxt.text = txt;
			informTxt.tag = "informTxt";
			float timeElapsed = 0;
			// Each 0.1 s wait adds 5*deltaTime, so the hold length depends on frame rate: at 60
			// fps each step adds about 0.083, and dur 2 lasts about 24 steps, roughly 2.4 s.
			while(true){
				timeElapsed += Time.deltaTime*5;
				if(timeElapsed > dur || gameState == GameState.FinishRace){
					break;
				}
				yield return new WaitForSeconds(.1f);
			}
			// Fade: alpha and scale are multiplied by 0.9 every 0.02 s until the scale magnitude
			// falls to 0.1; from 0.5 per axis (magnitude 0.866) this takes 21 steps, about 0.42 s.
			while(gameState != GameState.FinishRace){
				// A newer message may already have destroyed this one; in that case the newer
				// message now owns lastInformMsg, so it is left alone.
				if(informTxt == null){
					yield break;
				}
				if(informTxt.GetComponent<Renderer>().material.color.a > 0){
					Color clrTxt = informTxt.GetComponent<Renderer>().material.color;
					clrTxt.a *= .9f;
					informTxt.GetComponent<Renderer>().material.color = clrTxt;
				}
				if(informTxt.transform.localScale.magnitude > .1f){
					informTxt.transform.localScale *= .9f;
					yield return new WaitForSeconds(.02f);
				}
				else{
					break;
				}
			}
			if(informTxt){
				Destroy(informTxt.gameObject);
			}
			// Clearing lastInformMsg lets the same text be shown again.
			lastInformMsg = "";
		}
		/// <summary>
		/// Overloads start the inform coroutine with white colour; the one-argument form holds for
		/// dur 2 and informBottom uses the lower template.
		/// </summary>
		public void inform(string txt, float dur){
			StartCoroutine(inform(txt, dur, Color.white, false));
		}
		public void inform(string txt){
			StartCoroutine(inform(txt, 2, Color.white, false));
		}
		public void informBottom(string txt, float dur = 2){
			StartCoroutine(inform(txt, dur, Color.white, true));
		}
		
		public void informDmg(float dmg, Vector3 pos, Vector3 vel){
			StartCoroutine(informDmgThread(dmg, pos, vel));
		}
		/// <summary>
		/// Spawns a floating damage number at pos, drifting with vel when that is non-zero, that
		/// rises and is destroyed after one second. Needs a client and carCam, because colour
		/// depends on the client's team and size on the camera car's distance.
		/// </summary>
		public IEnumerator informDmgThread(float dmg, Vector3 pos, Vector3 vel){
			if(!hasClient){
				yield break;
			}
			// Displayed value is |round(dmg * dmgDisplayCoef)|, so healing and damage look the
			// same.
			string dmgStr = Mathf.Abs(Mathf.RoundToInt(dmg*GameData.s.settings.dmgDisplayCoef)).ToString();
			TextMesh informTxt = Instantiate(GameData.s.settings.dmgTxtPrefab).GetComponent<TextMesh>();
			informTxt.gameObject.layer = LayerMask.NameToLayer("UI");
			if(vel != Vector3.zero){
				informTxt.gameObject.AddComponent<InheritVelocity>().init(vel, .98f);
			}
			informTxt.transform.position = pos + Vector3.up*2;
			informTxt.transform.rotation = cam.transform.rotation;
			informTxt.gameObject.SetActive(true);
			// Colour is chosen by the viewing client's team, not the damaged player's: orange for
			// blue clients and light blue otherwise.
			if(client.teamName == "blue"){
				informTxt.GetComponent<Renderer>().material.color = new Color(1f,.7f,.3f,.8f);
			}
			else{
				informTxt.GetComponent<Renderer>().material.color = new Color(.5f,.9f,1f,.8f);
			}
			
			float dmgInfoTxtScale = GameData.s.settings.dmgInfoTxtScale;
			// Size grows with distance so far numbers stay readable: with scale setting 1 and
			// distance 50, sc = 0.2 + 0.5 = 0.7.
			float sc = (dmgInfoTxtScale*.2f) + Vector3.Distance(carCam.carTF.position, informTxt.transform.position)*.01f;
			// -999999 marks a teammate hit and shows a label in place of a number.
			if(dmg == -999999){
				dmgStr = "(TeamMate)";
			}
			else{
				// Larger damage enlarges the text: dmg 10 multiplies by 1 + (10 + 100)*0.001 =
				// 1.11, so 0.7 becomes 0.777 before the final scale multiply.
				sc *= 1 + (Mathf.Abs(dmg) + Mathf.Abs(Mathf.Pow(dmg, 2))) * .001f;
			}
			sc *= dmgInfoTxtScale;
			informTxt.transform.localScale = new Vector3(sc,sc,sc);
			informTxt.text = dmgStr;
			informTxt.transform.Translate(0,sc,0);
			float timeOfDmg = Time.time;
			float timeElapsed = 0;
			float dur = 1;
			while(true){
				timeElapsed = Time.time-timeOfDmg;
				Vector3 lp = informTxt.transform.localPosition;
				// Rise per frame is (1 - t)*sc*0.03, fastest at spawn and reaching zero at one
				// second, when the text is destroyed.
				lp.y += ((dur-timeElapsed))*sc*.03f;
				informTxt.transform.localPosition = lp;
				if(timeElapsed > dur){
					Destroy(informTxt.gameObject);
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Announces the scorer (or the team when no striker is given), records the winning team,
		/// bumps its goal count, pushes stats, switches to GoalWon and asks the ball to schedule
		/// its reset. SoccarBall.s must exist.
		/// </summary>
		public void addTeamGoal(TeamName winningTeamNameEnum, Player playerStriker = null){
			string wMsg = "";
			if(playerStriker){
				wMsg = playerStriker.nickname + " Scored!";
			}
			else{
				wMsg = winningTeamNameEnum.ToString() + " Scored!";
			}
			inform(wMsg, 2);
			// Teams other than Blue and Red only set the message and winningTeam; no counter
			// changes.
			winningTeam = winningTeamNameEnum.ToString().ToLower();
			if(winningTeamNameEnum == TeamName.Blue){
				teamBlueGoals++;
			}
			else if(winningTeamNameEnum == TeamName.Red){
				teamRedGoals++;
			}
			updateTeamStats();
			startGameState(GameState.GoalWon);

			SoccarBall.s.startInvokeResetGoalRound();
		}
		
		/// <summary>
		/// Adds one kill to Blue or Red and publishes the new totals; other team values are
		/// ignored.
		/// </summary>
		public void addTeamKill(TeamName teamNameEnum){
			if(teamNameEnum == TeamName.Blue){
				s.teamBlueKills ++;
			}
			else if(teamNameEnum == TeamName.Red){
				s.teamRedKills ++;
			}
			updateTeamStats();
		}
		
		/// <summary>
		/// Refreshes the HUD, then, in multiplayer and only on the master client, writes all
		/// counters into the room properties and sends the whole table so other clients see the
		/// same score; goal keys are written only in soccer games.
		/// </summary>
		public void updateTeamStats(){
			if(CanvasGame.s){
				CanvasGame.s.updateStats();
			}
			if(isMultiplayer && PhotonNetwork.isMasterClient){
				PhotonNetwork.room.CustomProperties["blueKills"] = teamBlueKills;
				PhotonNetwork.room.CustomProperties["redKills"] = teamRedKills;
				if(GameData.s.settings.isSoccarGame){
					PhotonNetwork.room.CustomProperties["blueGoals"] = teamBlueGoals;
					PhotonNetwork.room.CustomProperties["redGoals"] = teamRedGoals;
				}
				PhotonNetwork.room.CustomProperties["blueFlags"] = teamBlueFlags;
				PhotonNetwork.room.CustomProperties["redFlags"] = teamRedFlags;
				PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
			}

			OnTeamStatsChanged.Invoke();
		}

		/// <summary>
		/// Wrapper so callers outside a coroutine can run setGameState.
		/// </summary>
		public void startGameState(GameState newState){
			StartCoroutine(setGameState(newState));
		}
		
		/// <summary>
		/// Credits the capturing player, drops the carried flag (or every flag when
		/// flagCapturesDropBothFlags is set) and enters the FlagCaptured state.
		/// </summary>
		public void flagCaptured(PlayerEntity winPlayerEntity){
			print ("flagCaptured by: " + winPlayerEntity.player.nickname);
			winPlayerEntity.player.flagsWon ++;
			if(winPlayerEntity != null && winPlayerEntity.flagAttached != null){
				if (!flagCapturesDropBothFlags){
					winPlayerEntity.flagAttached.drop("Flag Captured by: " + winPlayerEntity.player.nickname);
				}
				else{
					FlagManager.s.dropAllFlags("Flag Captured By: " + winPlayerEntity.player.nickname);
					print("flagCaptured:dropAllFlags()");
				}
			}
			StartCoroutine(setGameState(GameState.FlagCaptured));
		}


        #region Sound
		/// <summary>
		/// //////SOUND
        /// </summary>
		public AudioClip[] sndHitBlasts;
		/// <summary>
		/// Pools for playRandomSoundtype; each needs at least one clip before a HitBlast is played.
		/// </summary>
		public AudioClip[] sndHitBlastMix;
		private int curAudioSrc = 0;
		#endregion

		public void playRandomSoundtype(SoundType type, AudioSource audioSrc){
            #region Hit Blast Sound
			/// First Chamber intensive Blast Sound
			/// Second Blast Sound with soft fade out
			if (type == SoundType.HitBlast){
				// One random clip from each pool plays on the same source, the mix layer at a
				// quarter of full volume.
				int randIndex = UnityEngine.Random.Range(0, sndHitBlasts.Length);
				int randMixIndex = UnityEngine.Random.Range(0, sndHitBlastMix.Length);
				audioSrc.PlayOneShot(sndHitBlasts[randIndex]);
				//.... so that it does not deafen the player
				audioSrc.PlayOneShot(sndHitBlastMix[randMixIndex], .25f);
			}
            #endregion
        }


		/// <summary>
		/// Central state switch: stores the state, notifies static listeners, clears paused and
		/// gameActive, then waits until a client exists before syncing the state to the room and
		/// running the state's entry actions. gameActive ends up true only for Battle and Racing.
		/// </summary>
		public IEnumerator setGameState(GameState newGameState){
			gameState = newGameState;
			OnGameStateChanged(newGameState);
			paused = false;
			gameActive = false;
			print("<<<<<<<<<<<<<<<<<<<<<< NEW GameState: "+gameState+" >>>>>>>>>>>>>>>>>>>>>>>");

			//Keep playerlist active 
            #region
            foreach (Player humanPlayer in getOtherHumanPlayers()){
				// Touching timeOfLastActivity on every other human keeps them from being treated
				// as idle across a state change.
				humanPlayer.timeOfLastActivity = Time.time;
			}
            #endregion

			// The wait lets a state be requested before the local player spawns; the switch then
			// runs once the client appears.
			while (!hasClient){
				yield return null;
			}
			client.timeOfLastActivity = Time.time;
			// In multiplayer the client publishes the new state as a room property.
			if (!isSinglePlayer){
				client.netPlayer.updateGameStateRoomProp(newGameState);
			}
			switch (gameState){
				case GameState.Countdown:
					setCursor(true);
					break;
				case GameState.Battle:
					// Battle: input becomes active, the game cursor or reticle is used, background
					// screens and the more-games panel are hidden, the start sound and HUD panels
					// are shown and music restarts if stopped.
					gameActive = true;
					s.setCursor(false);
					showChildren(screen_bg, false);
					CanvasGame.s.panelMoreGames.SetActive(false);

					if(GameData.s.settings.startBattleSnd){
						cam.transform.GetComponent<AudioSource>().PlayOneShot(GameData.s.settings.startBattleSnd);
					}
					if(CanvasGame.s){
						CanvasGame.s.showHealthBar(true);
						CanvasGame.s.showPanelTeamInfo(true);
					}
					if(src_music && !src_music.isPlaying){
						src_music.volume = musicVol;
						src_music.loop = loopMusic;
						src_music.Play();
					}

					if (GameData.s.settings.targetSponsor == Sponsor.CrazyGames){
						CrazyGames.CrazyEvents.Instance.GameplayStart();
					}
					break;
				case GameState.Racing:
					// Racing: free roam blanks the clock and hides the rank text, other phases
					// show rank, arrow pointer, health bar and music.
					rankCount = 0;
					gameActive = true;
					s.setCursor(false);
					CanvasGame.s.panelMoreGames.SetActive(false);
					if (chosenPhase == kPhaseFreeRoam){
						CanvasGame.s.txtClock.text = "";
						if (txt_rank){
							showChildren(txt_rank.gameObject, false);
						}
					}
					else{
						if (txt_rank){
							showChildren(txt_rank.gameObject, true);
						}
						showChildren(screen_bg, false);

						if (carCam.arrowPointer){
							carCam.arrowPointer.SetActive(GameData.s.settings.arrowPointerEnabled);
						}
						CanvasGame.s.showHealthBar(true);
						CanvasGame.s.showPanelTeamInfo(false);
						if(src_music && !src_music.isPlaying){
							src_music.volume = musicVol;
							src_music.loop = loopMusic;
							src_music.Play();
						}
					}
					break;
				case GameState.FlagCaptured:
					// First-person soldiers get their body mesh shown for the 1.5 s pause that
					// follows a capture.
					if(client.soldier && client.soldier.inFirstPersonMode){
						client.soldier.bodyMesh.SetActive(true);
					}

					FlagManager.s.dropAllFlags("Reset Flag Round: Flag Captured Mode Concluded, so Both Flags Drop!");
					updateTeamStats();
					yield return new WaitForSeconds(1.5f);
					if(client.soldier && client.soldier.inFirstPersonMode){
						client.soldier.bodyMesh.SetActive(false);
					}
					// Battle resumes only if nothing changed the state during the pause, so a
					// round that ended meanwhile is not reopened.
					if(gameState == GameState.FlagCaptured){
						StartCoroutine(setGameState(GameState.Battle));
					}
					else{
						print ("After the flagCaptured freezeMode, we are now in:" + gameState + " mode, so we abort calling nextRound()");
					}
					break;
				// Results: freezes the client entity, shows the cursor and result panels, decides
				// the winner, fires fireworks at the winning base, saves XP and shows the sorted
				// results.
				case GameState.Results:
					if(client && client.curEntity){
						client.curEntity.startFreezeMode();
					}
					Game.s.setCursor(true);
					showChildren(screen_bg, true);
					CanvasGame.s.showPanelTeamInfo(false);
					if(GameData.s.settings.allowMoreGamesPanel){
						CanvasGame.s.panelMoreGames.SetActive(true);
					}
					CanvasGame.s.showHealthBar(true);
					string winInfoMsg = "";
					if(arenaMode == ArenaMode.CaptureTheFlag){
						FlagManager.s.dropAllFlags("GameState.Results Started");
					}
					// Winner priority: flags first, then goals, then kills; a tie on all three
					// leaves winningTeam empty.
					if(teamRedFlags > teamBlueFlags){
						winningTeam = "red";
						winInfoMsg = "Team RED Wins! (x2 XP)";
					}
					else if(teamBlueFlags > teamRedFlags){
						winningTeam = "blue";
						winInfoMsg = "Team BLUE Wins! (x2 XP)";
					}
					else if(teamBlueGoals > teamRedGoals){
						winningTeam = "blue";
						winInfoMsg = "Team BLUE Wins! (x2 XP)";
					}
					else if(teamRedGoals > teamBlueGoals){
						winningTeam = "red";
						winInfoMsg = "Team RED Wins! (x2 XP)";
					}
					else if(teamBlueKills > teamRedKills){
						winningTeam = "blue";
						winInfoMsg = "BLUE Won most Kills! (x2 XP)";
					}
					else if(teamRedKills > teamBlueKills){
						winningTeam = "red";
						winInfoMsg = "RED Won most Kills! (x2 XP)";
					}
					else{
						winningTeam = "";
						winInfoMsg = "It's a TIE!";
					}
					// Base objects are looked up by name, for example "BaseTeam-red"; a missing
					// base or a tie just skips the fireworks.
					if(winningTeam.Length > 0){
						winningBase = GameObject.Find("BaseTeam-" + winningTeam);
					}
					else{
						winningBase = null;
					}
					if(winningBase){
						winningBase.transform.Find("Fireworks").GetComponent<FinishBox>().activate();
					}
					
					// The CrazyGames sponsor build reports gameplay stop and, when the client's
					// team won, a happy-time event.
					if(GameData.s.settings.targetSponsor == Sponsor.CrazyGames){
						CrazyGames.CrazyEvents.Instance.GameplayStop();
						if(client.teamName == winningTeam){
							CrazyGames.CrazyEvents.Instance.HappyTime();
						}
					}
					// XP is saved before the results list is sorted and shown.
					saveClientXP();
					gameManager.sortThePlayerList();
					gameManager.doShowResults(winInfoMsg);
					break;
				// FinishRace: freezes the client, records the driven car's finishing rank and
				// shows results without a team message.
				case GameState.FinishRace:
					Game.s.setCursor(true);
					if(carCam.arrowPointer){
						carCam.arrowPointer.SetActive(false);
					}
					client.curEntity.startFreezeMode();
					client.drivingCar.netcar.rankWon();
					CanvasGame.s.showHealthBar(false);
					if(GameData.s.settings.allowMoreGamesPanel){
						CanvasGame.s.panelMoreGames.SetActive(true);
					}
					gameManager.doShowResults("");
					break;
				case GameState.GoalWon:
					break;
			}
		}
		
		/// <summary>
		/// Awards end-of-round XP once per client: race rank points are added first, then the
		/// winning team's members get their earned XP added again, before saving.
		/// </summary>
		public void saveClientXP(){
			print ("saveClientXP: " + client);
			if(client == null){
				print ("WARNING: g.player was never created, probably because room was NULL (empty or full)");
				return;
			}
			// savedClientXP is set by updateAndSaveClientXP, so a second call in the same round
			// returns without changing XP.
			if(client.savedClientXP){
				print ("ERROR:  saveClientXP must only be called once!  ABORT!!");
				return;
			}
			if(playMode == PlayMode.Race){
				client.addXPearned(gameManager.getMyRankPointsEarned(client.rankWon));
				print ("-- RACE MODE -->>> saveClientXP  client.xpEarned:" + client.getXPearned());
			}
			
			// With 40 XP earned and a team win, updateAndSaveClientXP gets curXP + 40, matching
			// the "x2 XP" shown in the results message.
			int xpEarnedIfGetsAllMyFlags = 0;
			if(winningTeam.Length > 0 && client.teamName == winningTeam){
				xpEarnedIfGetsAllMyFlags = client.getXPearned(); //if YOUR team wins you earn this xp twice
			}
			updateAndSaveClientXP(client.curXP + xpEarnedIfGetsAllMyFlags);
		}

        #region Updating and saving XP
		/// <summary>
		/// Opten in, but Obsolete
		/// </summary>
		public delegate void SavedXPCallback();
		/// <summary>
		/// Kept between calls and run after a save request finishes.
		/// </summary>
		private SavedXPCallback savedXPCallback = null;
		#endregion
		/// <summary>
		/// Sets the login XP, marks the client as saved, refreshes stats and starts saving. A null
		/// callback leaves any earlier stored callback in place.
		/// </summary>
		public void updateAndSaveClientXP(int newXP, Game.SavedXPCallback savedXPCallback = null)
		{
			if(savedXPCallback != null){
				this.savedXPCallback = savedXPCallback;
			}
			phpLogin.curXP = newXP;
			if(client){
				client.savedClientXP = true;
			}
			phpLogin.updateXPstats();
			startSavePlayerData();
		}
		
		/// <summary>
		/// Chooses how to persist XP: PlayerPrefs key "xp" in single player, nothing for guests,
		/// and a server post only when curXP exceeds the XP loaded at login. savingData is true
		/// until the chosen path finishes.
		/// </summary>
		public void startSavePlayerData(){
			print ("startSavePlayerData() .. phpLogin.isGuest=" + phpLogin.isGuest);
			savingData = true;
			if(isSinglePlayer){
				print ("isSinglePlayer: curXP=" + phpLogin.curXP);
				PlayerPrefs.SetInt("xp", phpLogin.curXP);
				savingData = false;
				return;
			}
			if(phpLogin.isGuest){
				print ("WARNING: phpLogin Failed to login with IP, so unable to save data!");
				informBottom("You must Login to save XP!", 2);
				savingData = false;
				return;
			}
			print ("phpLogin.curXP=" + phpLogin.curXP + "   phpLogin.initXP=" + phpLogin.initXP);
			if(phpLogin.curXP > phpLogin.initXP){
				StartCoroutine(savePlayerData());
			}
			else{
				informBottom("...Please Wait...", 2);
				print ("No XP Earned");
				savingData = false;
			}
		}
		[System.NonSerialized]
		public bool savingData = false;
		/// <summary>
		/// Posts hash, login, nickname and XP to the player-update URL and treats the save as done
		/// only when the response body is exactly "success"; then initXP catches up so the same XP
		/// is not posted again.
		/// </summary>
		IEnumerator savePlayerData(){
			if(phpLogin.isGuest){
				yield break;
			}
			print ("savingData!");
			savingData = true;
			if(isPlayLevel){
				informBottom("..Saving Data..", 2);
			}
			WWWForm form = new WWWForm();
			string hash = "";
			string xpStr = phpLogin.curXP.ToString();
			// The check string is built from the decimal digits of curXP followed by those of
			// initXP + 2*curXP; curXP 12 with initXP 5 gives the digits "1229". Each character is
			// parsed as a digit, so both numbers must be non-negative.
			string xpVal = (phpLogin.initXP + (phpLogin.curXP*2)).ToString();
			char[] tempChar = (xpStr+xpVal).ToCharArray();
			char[] params2uHash = "XP_HASH_SECRET_PLACEHOLDER".ToCharArray();
			// A running index starts at the first digit; each digit adds itself, 7 times the
			// previous digit, 1 if the previous digit exceeds 5, 3 if this digit is under 5, and
			// 13 times itself. For "1229" the first step gives 1+1+7+3+13 = 25.
			int iC = int.Parse(tempChar[0].ToString());
			int iC_P = iC;
			foreach(char c in tempChar){
				int iC_C = int.Parse(c.ToString());
				iC+= iC_C;
				iC += iC_P*7;
				if(iC_P>5){
					iC++;
				}
				if(iC_C<5){
					iC+=3;
				}
				iC += iC_C*13;
				// The index is brought into the key's range by repeated subtraction, and one key
				// character per digit is appended, so the hash has as many characters as the digit
				// string.
				while(iC >= params2uHash.Length){
					iC -= params2uHash.Length;
				}
				hash += params2uHash[iC];
				iC_P = iC_C;
			}
			params2uHash = null;
			
			form.AddField("hash", hash);
			// The IP-based login is sent when present, otherwise the form login.
			if(phpLogin.loggedWithIP.Length > 0){
				form.AddField("login", phpLogin.loggedWithIP);
			}
			else{
				form.AddField("login", phpLogin.formLogin);
			}
			form.AddField("nickname", phpLogin.formNickname);
			form.AddField("xp", phpLogin.curXP);
			UnityEngine.Networking.UnityWebRequest requestPlayUpdate = UnityEngine.Networking.UnityWebRequest.Post(phpLogin.URL_playerUpdate, form);
			yield return requestPlayUpdate.SendWebRequest();
			if(requestPlayUpdate.hasError() || !string.Equals(requestPlayUpdate.text(), "success")){
				if(isPlayLevel){
					informBottom("** ERROR: Save Failed! **", 2);
				}
				print ("savePlayerData DB ERROR:" + requestPlayUpdate.error + ":" + requestPlayUpdate.text());
			}
			else{
				phpLogin.initXP = phpLogin.curXP;
				if(isPlayLevel){
					informBottom("...Please Wait...", 2);
				}
			}
			requestPlayUpdate.Dispose();
			savingData = false;
			// The callback runs after success and failure alike, once savingData is false.
			if(savedXPCallback != null){
				savedXPCallback();
			}
			print ("DONE!  savingData=" + savingData);
		}
		
		/// <summary>
		/// Starts timing, sets round length (a shorter editor value in the editor), decides the
		/// arrow pointer, resets the soccer ball and enters Battle; a call while already in Battle
		/// returns at once.
		/// </summary>
		public void startFirstRound(){
			if(gameState == GameState.Battle){
				print ("WARNING: startBattle() called while battle is current mode!  ABORTing");
				return;
			}
			startTime = Time.time;
			beganTimeLeft = Application.isEditor ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;
			
			if(carCam && carCam.arrowPointer){
				carCam.arrowPointer.SetActive(false);
				if(GameData.s.settings.arrowPointerEnabled){
					// The arrow shows only when enabled and, if restricted to the first level,
					// only for players below level 1.
					if(!GameData.s.settings.showArrowOnlyFirstLevel || phpLogin.curLevel < 1){
						carCam.arrowPointer.SetActive(true);
					}
				}
			}
			if(GameData.s.settings.isSoccarGame){
				SoccarBall.s.resetGoalRound();
			}
			StartCoroutine(setGameState(GameState.Battle));
		}
		
		/// <summary>
		/// Enters Results unless already there, so the round's results and XP save run only once.
		/// </summary>
		public void endRound(){
			if(gameState == GameState.Results){
				print ("WARNING:resetRound() called while round is already current mode!  ABORTing");
				return;
			}
			StartCoroutine(setGameState(GameState.Results));
		}

		/// <summary>
		/// Clears the round winner and resets the client entity; Defend games stop there. Other
		/// modes drop flags, zero all team counters locally and in the room properties, reset
		/// player battle props and the camera, and restart the clock.
		/// </summary>
		public void beginNextRound(){
			print ("NEXT ROUND!!! beginNextRound() ");
			winningTeam = "";
			if(hasClient){
				client.curEntity.beginNextRound();
			}
			if(playMode == PlayMode.Defend){
				print("Defend game: beginNextRound!");
				return;
			}
			if(arenaMode == ArenaMode.CaptureTheFlag){
				FlagManager.s.dropAllFlags("New Round Started");
				if(arenaMode == ArenaMode.TeamDeathMatch){
					CanvasGame.s.showPanelTeamInfo(true);
				}
			}
			gameManager.sortedPlayerList = null;
			
			// Room property values are zeroed in the cached table; updateTeamStats sends them only
			// when this client is master.
			teamBlueKills = 0;
			teamRedKills = 0;
			teamBlueFlags = 0;
			teamRedFlags = 0;
			teamBlueGoals = 0;
			teamRedGoals = 0;
			if(isMultiplayer){
				PhotonNetwork.room.CustomProperties["blueKills"] = 0;
				PhotonNetwork.room.CustomProperties["redKills"] = 0;
				if(GameData.s.settings.isSoccarGame){
					PhotonNetwork.room.CustomProperties["blueGoals"] = 0;
					PhotonNetwork.room.CustomProperties["redGoals"] = 0;
				}
				PhotonNetwork.room.CustomProperties["blueFlags"] = 0;
				PhotonNetwork.room.CustomProperties["redFlags"] = 0;
			}
			updateTeamStats();
			gameManager.resetAllPlayerBattleProps();
			
			if(carCam){
				carCam.beginNextRound();
			}
			gameManager.startClock();
		}

		/// <summary>
		/// Formats seconds as mm:ss, or mm:ss:cc with hundredths; 125.678 with hundredths gives
		/// "02:05:67". Minutes are not capped, so 6000 seconds gives "100:00".
		/// </summary>
		public static string getClockTxt(float secs, bool showMillisecs){	// ss:millisecond
			float elapsedTime = secs;
			int cs = 0;
			
			if(showMillisecs){
				// Hundredths are the two digits after the decimal point: floor(12567.8) % 100 =
				// 67.
				cs = Mathf.FloorToInt(elapsedTime*100)%100;
			}
			int it = Mathf.FloorToInt(elapsedTime);
			int mins = it/60;
			int sec = it%60;
			string minStr, secStr;
			minStr = Mathf.FloorToInt(mins).ToString();
			secStr = Mathf.FloorToInt(sec).ToString();
			
			if(minStr.Length < 2){
				minStr = "0" + minStr;
			}
			if(secStr.Length < 2){
				secStr = "0" + secStr;
			}
			if(!showMillisecs){
				return minStr + ":" + secStr;
			}
			else{
				string csStr = Mathf.FloorToInt(cs).ToString();
				if(csStr.Length < 2){
					csStr = "0" + csStr;
				}
				return minStr + ":" + secStr + ":" + csStr;
			}
		}
		/// <summary>
		/// Counts physics steps into cFrameFixed.
		/// </summary>
		void FixedUpdate(){
			cFrameFixed ++;
		}
		/// <summary>
		/// Runs only in play levels: counts frames, refreshes the screen center, and handles Esc
		/// and the M mute toggle.
		/// </summary>
		void Update () {
			if(!isPlayLevel){
				return;
			}
			
			cFrame ++;
			screenCenter = new Vector2(Screen.width/2f, Screen.height/2f);
			
			// Keys are ignored while chat has focus so typing does not open menus or mute audio.
			if(!s.isChatFocused){
				if(Input.GetKeyDown(KeyCode.Escape) && CanvasGame.s){
					// Esc is forwarded by message name; DontRequireReceiver makes it a no-op when
					// the canvas has no handler.
					CanvasGame.s.SendMessage("userPressedEsc", SendMessageOptions.DontRequireReceiver);
				}
				// M switches the global listener volume between 0 and 1, so any earlier non-zero
				// volume becomes 1.
				if(isPlayLevel && Input.GetKeyDown(KeyCode.M)){
					if(AudioListener.volume == 0){
						AudioListener.volume = 1;
						
						s.inform("Audio On");
					}
					else{
						AudioListener.volume = 0;
						s.inform("Audio Off");
					}
				}
			}
		}
		
		/// <summary>
		/// Matches the client first, then non-bot other players; bots are never returned, and a
		/// miss is logged and returns null.
		/// </summary>
		public Player getPlayerWithPhotonID(int _photonID){
			if(client != null && _photonID == client.photonID){
				return client;
			}
			foreach(Player otherPlayer in otherPlayers){
				if(!otherPlayer.isBot && otherPlayer.photonID == _photonID){
					return otherPlayer;
				}
			}
			print ("Could not find other player with photonID: " + _photonID);
			return null;
		}
		/// <summary>
		/// Same search as getPlayerWithPhotonID by actor number, without logging a miss.
		/// </summary>
		public Player getPlayerWithActorID(int _actorID){
			if(client != null && _actorID == client.actorID){
				return client;
			}
			foreach(Player otherPlayer in otherPlayers){
				if(!otherPlayer.isBot && otherPlayer.actorID == _actorID){
					return otherPlayer;
				}
			}
			return null;
		}
		/// <summary>
		/// The other players and bots, with the client appended last when one exists.
		/// </summary>
		public List<Player> getAllPlayers(){
			List<Player> allPlayers = getOtherPlayersAndBots();
			if(client){
				allPlayers.Add(client);
			}
			return allPlayers;
		}
		
		/// <summary>
		/// Returns a fresh copy, so callers may change it without affecting otherPlayers.
		/// </summary>
		public List<Player> getOtherPlayersAndBots(){
			return otherPlayers.AsEnumerable().ToList();
		}
		/// <summary>
		/// Excludes bots and any entry flagged as the client.
		/// </summary>
		public List<Player> getOtherHumanPlayers(){
			List<Player> humanPlayers = new List<Player>();
			foreach(Player otherPlayer in otherPlayers){
				if(!otherPlayer.isClient && !otherPlayer.isBot){
					humanPlayers.Add(otherPlayer);
				}
			}
			return humanPlayers;
		}

		/// <summary>
		/// No duplicate check; adding the same player twice lists it twice and raises the event
		/// each time.
		/// </summary>
		public void addOtherPlayer(Player addPlayer){
			otherPlayers.Add(addPlayer);
			OnOtherPlayerAdded.Invoke(addPlayer);
		}

		/// <summary>
		/// Null is ignored; the removed event fires even when the player was not in the list.
		/// </summary>
		public void removeOtherPlayer(Player removePlayer){
			if(removePlayer == null){
				return;
			}
			otherPlayers.Remove(removePlayer);
			OnOtherPlayerRemoved.Invoke(removePlayer);
		}
		/// <summary>
		/// Transform overload forwarding to the GameObject version.
		/// </summary>
		public void showChildren(Transform t, bool _bool){
			if(t && t.gameObject){
				showChildren(t.gameObject, _bool);
			}
		}
		/// <summary>
		/// Toggles renderer and collider on the object itself, but only renderers on its children
		/// and grandchildren, two levels deep; deeper descendants are untouched.
		/// </summary>
		public void showChildren(GameObject obj, bool _bool){
			if(obj == null){
				return;
			}
			if(obj.GetComponent<Renderer>()){
				obj.GetComponent<Renderer>().enabled = _bool;
			}
			if(obj.GetComponent<Collider>()){
				obj.GetComponent<Collider>().enabled = _bool;
			}
			for(int i=0; i<obj.transform.childCount; i++){
				Transform child1 = obj.transform.GetChild(i);
				child1.GetComponent<Renderer>().enabled = _bool;
				for(int j=0; j<child1.transform.childCount; j++){
					child1.transform.GetChild(j).GetComponent<Renderer>().enabled = _bool;
				}
			}
		}
		/// <summary>
		/// Enemies are taken from otherPlayers only, so the local client is never included, and
		/// players with the same team name are skipped.
		/// </summary>
		public Player[] getTeamEnemies(Player _player){
			List<Player> enemyPlayers = new List<Player>();
			foreach(Player otherPlayer in otherPlayers){
				if(otherPlayer.teamName != _player.teamName){
					enemyPlayers.Add(otherPlayer);
				}
			}
			return enemyPlayers.ToArray();
		}
		/// <summary>
		/// Finds the flag object named "flag-" plus the team name and returns the entity holding
		/// it, which the Flag component keeps.
		/// </summary>
		public PlayerEntity getTeamFlagger(string teamName){
			return GameObject.Find("flag-" + teamName).GetComponent<Flag>().ownerPentity;
		}

        #region SetTeam Sound
		/// <summary>
		/// Stores the volume in memory and PlayerPrefs ("musicVol") and applies it when music is
		/// playing through src_music.
		/// </summary>
		public void setMusicVol(float newVol){
			musicVol = newVol;
			PlayerPrefs.SetFloat("musicVol", musicVol);
			if(src_music){
				src_music.GetComponent<AudioSource>().volume = musicVol;
			}
		}
		/// <summary>
		/// Persists under "sfxVol" and applies to src_ambient when that source exists.
		/// </summary>
		public void setSfxVol(float newVol){
			sfxVol = newVol;
			PlayerPrefs.SetFloat("sfxVol", sfxVol);
			if(src_ambient){
				src_ambient.GetComponent<AudioSource>().volume = sfxVol;
			}
		}
        #endregion
		/// <summary>
		/// Each axis is uniform in [-sc, sc]; the second overload scales the vertical range by
		/// yCoef, so yCoef 0 gives a flat offset.
		/// </summary>
		public static Vector3 getRndVector(float sc){
			return new Vector3(
				UnityEngine.Random.Range(-sc, sc),
				UnityEngine.Random.Range(-sc, sc),
				UnityEngine.Random.Range(-sc, sc)
				);
		}
		public static Vector3 getRndVector(float sc, float yCoef){
			return new Vector3(
				UnityEngine.Random.Range(-sc, sc),
				UnityEngine.Random.Range(-sc*yCoef, sc*yCoef),
				UnityEngine.Random.Range(-sc, sc)
				);
		}
		/// <summary>
		/// Creates a new root-level empty object with the source's world position and rotation; the
		/// caller owns it and must destroy it.
		/// </summary>
		public static Transform dupTrans(Transform origTF){
			Transform newTF = new GameObject("dupTrans").transform;
			newTF.position = origTF.position;
			newTF.rotation = origTF.rotation;
			return newTF;
		}
		/// <summary>
		/// Walks up from the collider to the nearest PlayerEntity and returns its player; with
		/// onlyIfClient set, non-client players give null.
		/// </summary>
		public Player tryGetPlayer(Collider col, bool onlyIfClient = false){
			PlayerEntity pEntity = col.transform.GetComponentInParent<PlayerEntity>();
			Player otherPlayer = pEntity==null ? null : pEntity.player;
			if(otherPlayer){
				if(otherPlayer.isClient || !onlyIfClient){
					return otherPlayer;
				}
			}
			return null;
		}
		/// <summary>
		/// Same lookup as the Collider overload, for a collision.
		/// </summary>
		public Player tryGetPlayer(Collision col, bool onlyIfClient = false){
			PlayerEntity pEntity = col.transform.GetComponentInParent<PlayerEntity>();
			Player otherPlayer = pEntity==null ? null : pEntity.player;
			if(otherPlayer){
				if(otherPlayer.isClient || !onlyIfClient){
					return otherPlayer;
				}
			}
			return null;
		}
	}
}
