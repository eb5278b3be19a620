/*
 * Runs a wave-based zombie level, either offline or in a Photon room. At start it reads the
 * level's marker objects and the saved player data, spawns the player, and then drives a state
 * machine from Update: Starting, PlayingWave, BetweenWaves, End, MultiplayerDeath, Paused and
 * Disconnect. Offline, the local loop does everything. Online, only the client whose ID equals
 * master advances timers and spawns zombies, and it sends state and counters to the others through
 * NetworkManager RPCs; SetLevelInfo and ReceiveGameData apply such state on a receiving client.
 * Kills arrive through OnZombieDeath and AddScore, and money builds up in earnedMoney until it
 * moves into the saved coin balance at each break and at the end. OnGUI draws the HUD and menus,
 * UpdateButtons keeps the touch controls in step, and the ad and app-pause callbacks decide when
 * to revive, disconnect or hold the connection while an ad covers the app.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System;
using System.IO;
using System.Threading;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the last instance that woke; other code reaches the level through this, and
	/// StartBreakBetweenWaves reads its own flags through it too.
	/// </summary>
	public static LevelManager me;
	/// <summary>
	/// These marker lists start empty and are filled once in DoStartActions from the scene's
	/// container objects; they are never cleared, so DoStartActions must run only once per
	/// instance.
	/// </summary>
	private List<Transform> watchPositions = new List<Transform>();
	private List<Transform> playerSpawnPoints = new List<Transform>();
	private List<Transform> zombieSpawnPoints = new List<Transform>();
	private List<Transform> zombieClimbPoints = new List<Transform>();
	private List<Transform> zombieJumpPoints = new List<Transform>();
	public EasyButton repairButton, healthPackButton, switchWeaponsButton, reloadButton, fireButton, secondaryFireButton, pauseButton, shopButton, talkButton, skipButton;
	public EasyJoystick moveJoystick;
	public Texture2D healthTexture, ammoTexture, moneyTexture, killTexture, timerTex, timerBgTex, videoTex;
	public GameObject moneyTransfer, wave, singleFPS, firstAidKit;
	public GameObject[] zombies, bossZombies;
	public GUISkin skin;
	public Light directionalLight;
	public ShopManager shopManager;
	public ConnectionManager connectionManager;
	public Transform activeCamera;
	public GameObject watchCam;
	/// <summary>
	/// Transforms of players currently alive, kept free of duplicates by UpdatePlayerState; when it
	/// empties on the master, the game ends for the room.
	/// </summary>
	public List<Transform> activePlayers = new List<Transform>();
	public GUIText gameLog;

	//prefab settings
	[HideInInspector]
	public LevelState levelState;
	[HideInInspector]
	public int currentWave;
	[HideInInspector]
	public WeaponAttributes weaponAttributes;
	[HideInInspector]
	public int coins;
	[HideInInspector]
	public PlayerWeapons playerWeapons;
	[HideInInspector]
	public FPSPlayer fpsPlayer;
	[HideInInspector]
	public bool isSinglePlayer;
	[HideInInspector]
	public bool isPaused;
	[HideInInspector]
	public bool isRepairing;
	[HideInInspector]
	public float levelTimer;
	/// <summary>
	/// Per-wave counters: currentNumberOfZombies is alive now, accumNumberOfZombies is spawned so
	/// far this wave, targetNumberOfZombies is the wave's quota and numberOfKilledZombies is kills
	/// this wave. totalKilledZombies runs across all waves and is not reset by StartNewWave.
	/// </summary>
	[HideInInspector]
	public int currentNumberOfZombies;
	[HideInInspector]
	public int accumNumberOfZombies;
	[HideInInspector]
	public int targetNumberOfZombies;
	[HideInInspector]
	public int numberOfKilledZombies;
	[HideInInspector]
	public int totalKilledZombies;
	[HideInInspector]
	public float startTimer;
	[HideInInspector]
	public float betweenWavesTimer;
	[HideInInspector]
	public float zombieSpawnTimer;
	[HideInInspector]
	public bool isBossSpawned;
	[HideInInspector]
	public bool firstAidKitDropped;
	[HideInInspector]
	public bool levelInitialized;

	[HideInInspector]
	public GameObject player;
	[HideInInspector]
	public Transform playerSpawnPoint;
	[HideInInspector]
	public bool hasRemoveAds;
	[HideInInspector]
	public bool hasDoubleScore;
	[HideInInspector]
	public bool hasArmor;
	[HideInInspector]
	public bool hasPiercingBullet;
	/// <summary>
	/// master holds the Photon player ID of the client that runs the level loop, and IsMasterClient
	/// compares against it rather than against Photon's own flag. A candidateMaster of -1 skips the
	/// master-change check at each break.
	/// </summary>
	[HideInInspector]
	public int master, candidateMaster;
	private int currentLevel;
	private int numberOfPlayers;
	private int totalKilledZombiesByMe;
	private int barrierToSpawn;
	private int earnedMoney;
	private int totalScore;
	private int experiencePoints;
	/// <summary>
	/// healthPackZombie is the kill number within the current wave that drops the first aid kit;
	/// healthPacks and instantRevives are the saved inventory counts, written back to PlayerPrefs
	/// whenever one is used.
	/// </summary>
	private int healthPackZombie, healthPacks, instantRevives;
	private float disconnectTimer;
	private float gameLogTimer;
	/// <summary>
	/// Scales how fast betweenWavesTimer grows on the master or offline: 1 normally,
	/// Constants.BetweenWavesFast while ToggleFastBreak is on, and reset to 1 at every break.
	/// </summary>
	private float betweenWavesTimerMultiplier;
	private bool isPlayerInRepairArea;
	private bool guiOn = true;
	/// <summary>
	/// Set just before a voluntary LeaveRoom so that OnLeftRoom does not treat the departure as a
	/// lost connection.
	/// </summary>
	private bool isLeaving;
	/// <summary>
	/// Sampled when the player dies or the game ends, and checked again on tap before the reward ad
	/// is shown.
	/// </summary>
	private bool isAdColonyAdAvailable;
	GameObject zombie;
	Transform pointToSpawnZombie;
	Transform zombieSpawnPointsContainer;
	Transform zombieClimbPointsContainer;
	Transform zombieJumpPointsContainer;
	Transform playerSpawnPointsContainer;
	Transform watchPositionsContainer;
	GUIText moneyTransferGUIText;
	GUIText waveGUIText;
	/// <summary>
	/// The screen is laid out on a 40 by 20 grid: gridWidth is a fortieth of the width and
	/// gridHeight a twentieth of the height.
	/// </summary>
	float screenWidth, screenHeight, gridWidth, gridHeight;
	/// <summary>
	/// Time of the last interstitial request; RequestFullscreenAd compares against it to space
	/// requests out.
	/// </summary>
	float lastAdShowTime;
	int smallFontSize, fontSize, largeFontSize, xLargeFontSize;
	
	//network vars
	private bool isAdShown = false;
	/// <summary>
	/// Cached after joining, so that OnConnectedToPhoton can put the same name back on a new
	/// connection.
	/// </summary>
	private string playerName;
	/// <summary>
	/// True once a reward ad has revived the player; StartNewWave and SetLevelInfo(PlayingWave)
	/// clear it.
	/// </summary>
	private bool isRevived = false;
	Dictionary<int, float> playerPings = new Dictionary<int, float>();
	List<int> myPings = new List<int>();
	float lastPingRecorded;
	/// <summary>
	/// Runs WatchDogLoop while the app is paused behind an ad in an online game; null when no
	/// watchdog is running.
	/// </summary>
	Thread watchDogThread;
	
	/// <summary>
	/// Runs before Start, so the mode flag, the weapon data and the level index are ready for
	/// DoStartActions. lastAdShowTime starts at load time, so the first timed interstitial request
	/// waits for the full delay.
	/// </summary>
	void Awake(){
		me  = this;
		isSinglePlayer = (PlayerPrefs.GetInt("IsSinglePlayer") == 1) ? true : false;
		weaponAttributes = WeaponAttributes.Load(false, string.Empty);
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		currentLevel = PlayerPrefs.GetInt("LevelToBeLoaded");
		lastAdShowTime = Time.time;
		
		if(isSinglePlayer && Utility.IsAdmobInterstitialReady())
			Utility.ShowAdmobInterstitial();
	}
	
	/// <summary>
	/// Requests one more interstitial as the level object goes away, subject to the same minimum
	/// spacing as any other request.
	/// </summary>
	void OnDestroy(){
		RequestFullscreenAd();
	}
	
	/// <summary>
	/// The AdColony callbacks are assigned rather than added, so they replace any handler already
	/// there. The AdMob event is added here and removed in OnDisable, so the subscription follows
	/// the component's enabled state.
	/// </summary>
	void OnEnable(){
		AdColony.OnVideoFinished = OnAdColonyAdViewed;
		AdColony.OnV4VCResult = OnAdColonyRewardViewed;
		AdMob.interstitialReceivedAdEvent += AdMob_interstitialReceivedAdEvent;
	}
	
	void OnDisable(){
		AdMob.interstitialReceivedAdEvent -= AdMob_interstitialReceivedAdEvent;
	}
	
	// Use this for initialization
	void Start () {
		// DoStartActions sets levelInitialized, so Update runs even when the online branch below
		// bails out; that lets the Disconnect state count down and return to the menu.
		DoStartActions();
				
		#region is Offline
		if(isSinglePlayer)
		{
			DoSinglePlayerActions();
		}
		#endregion
		#region is Online
		else
		{
			//connection error while photon connected
			if(PhotonNetwork.room == null || !PhotonNetwork.connected){
				// No player is spawned on this path; Disconnect switches to the watch camera, and
				// Update later loads the menu.
				Disconnect();
				return;
			}
			
			DoMultiplayerActions();
		}
		#endregion
	}
	
		
	// Update is called once per frame
	void Update () {
		// Escape toggles pause in every state except End and Disconnect, where the end screen or
		// disconnect screen stays up.
		if(levelInitialized){
			if(levelState != LevelState.End && levelState != LevelState.Disconnect && Input.GetKeyDown(KeyCode.Escape))
				ToggleGame();
			
			#region is Online
			// While in a room, one line is dropped from the top of the game log every
			// Constants.GameLogTimeout seconds.
			if(!isSinglePlayer && PhotonNetwork.inRoom){
				gameLogTimer += Time.deltaTime;
				if(gameLogTimer > Constants.GameLogTimeout){
					gameLogTimer = 0.0f;
					DeleteLineFromGameLog();
				}
			}
			#endregion
			
			//master client must do the overal leveling
			if((!isSinglePlayer && IsMasterClient() && PhotonNetwork.inRoom && PhotonNetwork.connected) || isSinglePlayer)
			{
				
				// Only one machine advances the wave logic: the client whose ID equals master, or
				// the local game offline. levelTimer counts only here, and other clients get it
				// through SetLevelInfo.
				levelTimer += Time.deltaTime;
				switch(levelState)
				{
					//countdown to start
					case LevelState.Starting:
					{
						startTimer += Time.deltaTime;
						// The start countdown ends in StartNewWave, which moves the state to
						// PlayingWave, so this fires only once.
						if(startTimer >= Constants.StartTimeout){
							StartNewWave();
						}
						break;
					}
					case LevelState.PlayingWave:
					case LevelState.MultiplayerDeath:
					{
						// Spawns stop when this wave's quota has been spawned or when
						// Constants.MaxConcurrentZombies are alive. The spawn interval depends on
						// the wave number.
						if(accumNumberOfZombies < targetNumberOfZombies && currentNumberOfZombies < Constants.MaxConcurrentZombies){
							zombieSpawnTimer += Time.deltaTime;
							if(zombieSpawnTimer >= Constants.ZombieSpawnTimeout(currentWave)){
								// On a wave that is a multiple of Constants.BossWave, a boss
								// replaces the normal spawn when the running spawn count is a
								// multiple of 10 and already more than half the target. With a
								// target of 29, accumNumberOfZombies of 10 fails the half test (20
								// is not over 29) but 20 passes (40 is over 29), so one boss comes
								// out.
								if(currentWave % Constants.BossWave == 0 && accumNumberOfZombies % 10 == 0 && accumNumberOfZombies * 2 > targetNumberOfZombies)
									SpawnZombie(ZombieSpawn.Ground, true);
								else
									SpawnZombie();
							}
						}
						// The wave ends on kills, not spawns, and this also runs in
						// MultiplayerDeath, so a team can finish a wave while this client's player
						// is dead.
						if(numberOfKilledZombies >= targetNumberOfZombies){
							StartBreakBetweenWaves();
						}
						break;
					}
					case LevelState.BetweenWaves:
					{
						// Example: with a multiplier of 2 the break ends in half of
						// Constants.BetweenWavesTimeout.
						betweenWavesTimer += Time.deltaTime * betweenWavesTimerMultiplier;
						if(betweenWavesTimer >= Constants.BetweenWavesTimeout){
							StartNewWave();
						}
						break;
					}
					case LevelState.End:
					{
						// In the End state, F1 revives through RevivePlayerSingle; it is reached
						// only inside the master or offline branch above.
						if(Input.GetKeyDown(KeyCode.F1))
							RevivePlayerSingle();
						break;
					}
					case LevelState.Paused:
					{
						
						break;
					}
				}
			}
			
			//for all players when disconnect
			if(!isSinglePlayer && levelState == LevelState.Disconnect)
			{
				// Runs on every online client; after Constants.DisconnectTimeout seconds in
				// Disconnect, the menu scene is loaded.
				disconnectTimer += Time.deltaTime;
				if(disconnectTimer >= Constants.DisconnectTimeout)
					Application.LoadLevel("menu");
			}
			
			//for non-master clients on break
			if(!isSinglePlayer && levelState == LevelState.BetweenWaves && !IsMasterClient())
			{
				// Non-master clients advance the break timer at normal speed only, so their
				// progress bar can reach full before the master ends the break; DrawPlayingGUI
				// then shows "waiting for others".
				betweenWavesTimer += Time.deltaTime;
			}
			
			// Checked every frame, but RequestFullscreenAd still applies its own minimum delay.
			if(Time.time > lastAdShowTime + Constants.NextInterstitialAdShowDelay)
				RequestFullscreenAd();
		}
	}
	
	#region Setup Methods

	/// <summary>
	/// Reads screen size, level markers and saved player data, and resets every counter. It must
	/// run before either mode's setup, because both read playerSpawnPoint and the cached GUIText
	/// components set here.
	/// </summary>
	private void DoStartActions(){
		levelInitialized = true;
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		// Example: at 1920x1080, gridWidth is 48 and gridHeight 54, so fontSize is 54, small 27,
		// large 64 and extra large 97 after flooring.
		gridWidth = screenWidth * 0.025f;
		gridHeight = screenHeight * 0.05f;
		fontSize = Mathf.FloorToInt(gridHeight * 1.0f);
		smallFontSize = Mathf.FloorToInt(fontSize * 0.5f);
		largeFontSize = Mathf.FloorToInt(fontSize * 1.2f);
		xLargeFontSize = Mathf.FloorToInt(fontSize * 1.8f);
		lastPingRecorded = Time.time;
		startTimer = 0.0f;
		zombieSpawnTimer = 0.0f;
		betweenWavesTimer = 0.0f;
		currentNumberOfZombies = 0;
		accumNumberOfZombies = 0;
		numberOfKilledZombies = 0;
		totalKilledZombies = 0;
		totalKilledZombiesByMe = 0;
		totalScore = 0;
		earnedMoney = 0;
		betweenWavesTimerMultiplier = 1f;
		firstAidKitDropped = false;
		isPaused = false;
		isPlayerInRepairArea = false;
		isBossSpawned = false;
		isLeaving = false;
		connectionManager.enabled = !isSinglePlayer;
		connectionManager.gameObject.SetActive(!isSinglePlayer);
		moneyTransferGUIText = moneyTransfer.GetComponent<GUIText>();
		waveGUIText = wave.GetComponent<GUIText>();
		// These named objects must exist in the scene, since GameObject.Find returns null for a
		// missing name and reading .transform from it throws.
		watchPositionsContainer = GameObject.Find("MultiplayerWatch").transform;
		playerSpawnPointsContainer = GameObject.Find("Player Spawn Points").transform;
		zombieSpawnPointsContainer = GameObject.Find("Zombie Spawn Points").transform;
		zombieClimbPointsContainer = GameObject.Find("Zombie Climb Points").transform;
		zombieJumpPointsContainer = GameObject.Find("Zombie Jump Points").transform;
		
		//initialize list positions
		for(int a = 0; a < watchPositionsContainer.childCount; a += 1){
			watchPositions.Add(watchPositionsContainer.GetChild(a).transform);
		}
		
		for(int a = 0; a < playerSpawnPointsContainer.childCount; a += 1){
			playerSpawnPoints.Add(playerSpawnPointsContainer.GetChild(a).transform);
		}
		
		// Zombie spawn points sit one level deeper than the other markers: each child of the
		// container is a group, and the group's children are the points.
		for(int a = 0; a < zombieSpawnPointsContainer.childCount; a += 1){
			Transform parent = zombieSpawnPointsContainer.GetChild(a);
			for(int b = 0; b < parent.childCount; b += 1){
				zombieSpawnPoints.Add(parent.GetChild(b));
			}
		}
		
		for(int a = 0; a < zombieClimbPointsContainer.childCount; a += 1){
			zombieClimbPoints.Add(zombieClimbPointsContainer.GetChild(a).transform);
		}
		
		for(int a = 0; a < zombieJumpPointsContainer.childCount; a += 1){
			zombieJumpPoints.Add(zombieJumpPointsContainer.GetChild(a).transform);
		}
		
		// The int overload of Random.Range excludes the upper bound, so any index of the list can
		// be drawn. An empty list throws here.
		playerSpawnPoint = playerSpawnPoints[UnityEngine.Random.Range(0, playerSpawnPoints.Count)];
		
		//player settings
		if(!PlayerPrefs.HasKey("Coins"))
			PlayerPrefs.SetInt("Coins", Constants.StartingCoins);
		// Coins default to Constants.StartingCoins on the first run; the other purchase keys
		// default to 0, which reads as none owned.
		coins = PlayerPrefs.GetInt("Coins");
		if(!PlayerPrefs.HasKey("ExperiencePoints"))
			PlayerPrefs.SetInt("ExperiencePoints", 0);
		experiencePoints = PlayerPrefs.GetInt("ExperiencePoints");
		healthPacks = PlayerPrefs.GetInt("HealthPack");
		instantRevives = PlayerPrefs.GetInt("InstaRevive");
		// Each upgrade counts as owned only when its saved value is exactly 1.
		hasArmor = (PlayerPrefs.GetInt("Armor") == 1) ? true : false;
		hasDoubleScore = (PlayerPrefs.GetInt("DoubleScore") == 1) ? true : false;
		hasPiercingBullet = (PlayerPrefs.GetInt("PiercingBullet") == 1) ? true : false;
		hasRemoveAds = (PlayerPrefs.GetInt("RemoveAds") == 1) ? true : false;
		
		//shop manager
		shopManager = GetComponent<ShopManager>();
		
		if(PlayerPrefs.GetInt("IsSoundOn") == 0){
			AudioListener.pause = true;
		}
		else{
			AudioListener.pause = false;
		}
		
		// A GraphicsSetting of 0 turns off the scene object named VolumeFog.
		if(PlayerPrefs.GetInt("GraphicsSetting") == 0){
			GameObject.Find("VolumeFog").SetActive(false);
		}
		
		//game log settings
		gameLog.pixelOffset = new Vector2(Screen.width * 0.48f, Screen.height * 0.33f);
		// The log is offset to the middle right of the screen, and its font is 85 percent of the
		// base size.
		gameLog.fontSize = (int)(fontSize * 0.85f);
	}
	
	/// <summary>
	/// Every client creates its own networked player at the chosen spawn point. Only a client that
	/// Photon reports as master sets the Starting state, wave 0 and itself as master; the others
	/// wait for that state from the master.
	/// </summary>
	private void DoMultiplayerActions(){
		PhotonNetwork.isMessageQueueRunning = true;
		playerName = PhotonNetwork.player.name;
		// Instantiates the prefab named FpsPUN; the player's weapon and FPS components are then
		// looked up in its children.
		player = PhotonNetwork.Instantiate("FpsPUN", playerSpawnPoint.position, playerSpawnPoint.rotation, 0);
		playerWeapons = player.GetComponentInChildren<PlayerWeapons>();
		fpsPlayer = player.GetComponentInChildren<FPSPlayer>();
		Time.timeScale = 1.0f;
		UpdateButtons();
		
		if(PhotonNetwork.isMasterClient){
			//master settings
			levelState = LevelState.Starting;
			levelTimer = 0.0f;
			currentWave = 0;
			master = PhotonNetwork.player.ID;
			numberOfPlayers = 1;
		}
		
		// Announces this player as alive to every client through the UpdatePlayerState RPC, so
		// each client can add it to its own activePlayers list.
		NetworkSWAT.pView.RPC("UpdatePlayerState", PhotonTargets.All, true);
		PhotonNetwork.Instantiate("WalkieTalkie", Vector3.zero, Quaternion.identity, 0);
	}
	
	/// <summary>
	/// Offline setup: spawns the local player prefab and enters Starting, so Update's countdown
	/// begins on the next frame.
	/// </summary>
	private void DoSinglePlayerActions(){
		//single player settings
		levelTimer = 0.0f;
		currentWave = 0;
		player = Instantiate(singleFPS, playerSpawnPoint.position, playerSpawnPoint.rotation) as GameObject;
		playerWeapons = player.GetComponentInChildren<PlayerWeapons>();
		fpsPlayer = player.GetComponentInChildren<FPSPlayer>();
		numberOfPlayers = 1;
		Time.timeScale = 1.0f;
		UpdateButtons();
		
		levelState = LevelState.Starting;
	}
	
	#endregion
	
	#region Level Methods
	
	/// <summary>
	/// Resets the per-wave counters, advances the wave and sets its zombie quota. It spawns the
	/// first zombie at once, tells the other clients about the new state and counters, shows the
	/// wave banner, and publishes the wave number to the room.
	/// </summary>
	private void StartNewWave(){
		startTimer = 0.0f;
		zombieSpawnTimer = 0.0f;
		betweenWavesTimer = 0.0f;
		currentNumberOfZombies = 0;
		accumNumberOfZombies = 0;
		numberOfKilledZombies = 0;
		firstAidKitDropped = false;
		isBossSpawned = false;
		currentWave += 1;
		targetNumberOfZombies = ZombieCount(currentWave);
		// The kit carrier is drawn from the second half of the wave, with the int overload so the
		// upper bound is exclusive. With a target of 29 it is a number from 14 to 28. It is
		// compared against this wave's kills, numberOfKilledZombies.
		healthPackZombie = UnityEngine.Random.Range((int)(targetNumberOfZombies * 0.5f), targetNumberOfZombies);
		levelState = LevelState.PlayingWave;
		// The state is already PlayingWave here, and the spawn itself resets zombieSpawnTimer, so
		// the next spawn waits a full interval.
		SpawnZombie();
		isRevived = false;
		shopManager.isShopOn = false;
		
		//NetworkSWAT
		if(!isSinglePlayer){
			// The -1 leaves each receiver's master unchanged.
			NetworkManager.CallRPCOthers("SetLevelInfo", levelState, currentWave, levelTimer, -1);
			NetworkManager.CallRPCOthers("UpdateStats", accumNumberOfZombies, targetNumberOfZombies, currentNumberOfZombies, numberOfKilledZombies, totalKilledZombies);
		}
		
		#region UpdateLevelTextAndSwitches
		if(levelState == LevelState.PlayingWave){
			waveGUIText.text = "Wave " + currentWave;
			wave.SetActive(true);
		}
		#endregion
		UpdateButtons();
		// Does nothing offline.
		UpdateRoomProperties();
	}
	
	/// <summary>
	/// Enters the break. It syncs the state, may hand the master role to another client, revives a
	/// dead local player, and banks the wave's earnings into coins.
	/// </summary>
	private void StartBreakBetweenWaves(){
		//NetworkSWAT
		levelState = LevelState.BetweenWaves;
		betweenWavesTimer = 0.0f;
		betweenWavesTimerMultiplier = 1f;
		if(!me.isSinglePlayer){
			NetworkManager.CallRPCOthers("SetLevelInfo", levelState, currentWave, levelTimer, -1);
		}
		// A master change is considered only online, only when a candidate is set, and only when
		// PingManager approves it.
		if(!me.isSinglePlayer && candidateMaster != -1 && PingManager.me.ShouldChangeMaster()){
			NetworkManager.ForceChangeMaster(false);
		}
		
		// A player with under 1 hit point counts as dead and is brought back for the break.
		if(fpsPlayer.hitPoints < 1.0f){
			RevivePlayer();
		}
		TransferToShopAccount();
		UpdateButtons();
		RequestFullscreenAd();
	}
	
	/// <summary>
	/// The spawn type passed in is always overwritten by a wave-based draw; only isBoss carries
	/// through. In waves 1 and 2 every zombie is Ground.
	/// </summary>
	private void SpawnZombie(ZombieSpawn zombieSpawn = ZombieSpawn.Ground, bool isBoss = false){
		if(currentWave > 0 && currentWave < 3){
			zombieSpawn = ZombieSpawn.Ground;
		}
		else if(currentWave >= 3 && currentWave < 6){
			// The int overload excludes the upper bound: waves 3 to 5 draw -1 or 0, waves 6 to 9
			// draw -1 to 1, and wave 10 and later draw -1 to 2, each cast to a ZombieSpawn value.
			zombieSpawn = (ZombieSpawn)(UnityEngine.Random.Range(-1, 1));
		}
		else if(currentWave >= 6 && currentWave < 10){
			zombieSpawn = ((ZombieSpawn)(Mathf.FloorToInt(UnityEngine.Random.Range(-1, 2))));
		}
		else{
			zombieSpawn = ((ZombieSpawn)(Mathf.FloorToInt(UnityEngine.Random.Range(-1, 3))));
		}
		
		//boss cannot crawl like lowly zombies
		if(isBoss && zombieSpawn == ZombieSpawn.Crawler){
			// A boss that drew Crawler has 1 to 3 subtracted from that enum value, so it gets a
			// different spawn type.
			zombieSpawn = zombieSpawn - UnityEngine.Random.Range(1, 4);
		}
		
		//use different spawn points according to spawn type
		if((zombieSpawn == ZombieSpawn.Jump && zombieJumpPoints.Count == 0) || (zombieSpawn == ZombieSpawn.Climb && zombieClimbPoints.Count == 0))
			zombieSpawn = ZombieSpawn.Ground;
		// The check above turns Jump and Climb into Ground when the level has no such points, so
		// those two cases never index an empty list. zombieOriginPoint passes 1 for climb, 0 for
		// ground and crawler, and -1 for jump to StartZombie.
		int zombieOriginPoint = 0;
		switch(zombieSpawn){
			case ZombieSpawn.Climb:{
				pointToSpawnZombie = zombieClimbPoints[UnityEngine.Random.Range(0, (zombieClimbPoints.Count))];
				zombieOriginPoint = 1;
				break;
			}
			case ZombieSpawn.Ground:
			case ZombieSpawn.Crawler:{
				pointToSpawnZombie = zombieSpawnPoints[UnityEngine.Random.Range(0, (zombieSpawnPoints.Count))];
				zombieOriginPoint = 0;
				break;
			}
			case ZombieSpawn.Jump:{
				pointToSpawnZombie = zombieJumpPoints[UnityEngine.Random.Range(0, (zombieJumpPoints.Count))];
				zombieOriginPoint = -1;
				break;
			}
		}
		//for offline instantiate
		if(isSinglePlayer){
			// Offline, a random prefab is instantiated from bossZombies or zombies. Online,
			// NetworkZombie.Create picks from the name lists in Strings.
			zombie = Instantiate((isBoss) ? bossZombies[UnityEngine.Random.Range(0, bossZombies.Length)] : zombies[UnityEngine.Random.Range(0, zombies.Length)], pointToSpawnZombie.position, pointToSpawnZombie.rotation) as GameObject;
		}
		//for online network creation
		else{
			zombie = NetworkZombie.Create(
						(isBoss) ? 		Strings.ZombieBossPrefabNames[UnityEngine.Random.Range(0, Strings.ZombieBossPrefabNames.Length)] : 
										Strings.ZombiePrefabNames[UnityEngine.Random.Range(0, Strings.ZombiePrefabNames.Length)], 
					pointToSpawnZombie.position, pointToSpawnZombie.rotation
			);
		}
		
		// Counted before the setup below, so the spawn is tallied even if StartZombie throws.
		accumNumberOfZombies += 1;
		currentNumberOfZombies += 1;
		
		// OnZombieDeath is attached before StartZombie, so a death during setup is still counted.
		zombie.GetComponent<ZombieManager>().OnZombieDeath += OnZombieDeath;
		
		// Health comes from ZombieHealth for the current wave. If setup throws, the game leaves
		// the room and loads the menu.
		try{
			zombie.GetComponent<ZombieManager>().StartZombie(ZombieHealth(currentWave), (int)zombieSpawn, isBoss, true, zombieOriginPoint);
		}
		catch (Exception){
			PhotonNetwork.LeaveRoom();
			isLeaving = true;
			Application.LoadLevel("menu");
		}
		
		// Restarts the spawn interval whichever path created this zombie, including the first
		// spawn of a wave.
		zombieSpawnTimer = 0.0f;
		
		//NetworkSWAT
		if(!isSinglePlayer)
			NetworkManager.CallRPCOthers("UpdateStats", accumNumberOfZombies, targetNumberOfZombies, currentNumberOfZombies, numberOfKilledZombies, totalKilledZombies);
	}
	
	private int ZombieCount(int round){
		int players = 1;
		if(!isSinglePlayer)
			players = PhotonNetwork.playerList.Length;
		// Each extra player adds 18 to the base of 24 before scaling by 0.175 times the wave.
		// Example: one player in wave 1 gives floor(4.2) = 4, two players give floor(7.35) = 7,
		// and one player in wave 7 gives floor(29.4) = 29.
		return Mathf.FloorToInt(0.175f * round * (24 + (players - 1) * 18));
	}
		
	/// <summary>
	/// Health grows linearly to wave 9 and then by 10 percent per wave, with no jump at the switch:
	/// wave 1 is 150, wave 9 is 950, wave 10 is 1045 and wave 11 is 1149.5.
	/// </summary>
	private float ZombieHealth(int round){
		if(round < 10){
			return 150 + ((round - 1) * 100);
		}
		else{
			return 950f * Mathf.Pow(1.1f, (round - 9));
		}
	}
	
	/// <summary>
	/// Moves earnedMoney into coins and into the end-of-game total, then saves coins. Calling it
	/// again with nothing earned adds 0, so a repeat call does not double count.
	/// </summary>
	private void TransferToShopAccount(bool showText = true){
		if(showText){
			moneyTransferGUIText.text = "©" + earnedMoney + " TRANSFERRED\nTO SHOP ACCOUNT";
			moneyTransfer.SetActive(true);
		}
		
		// Only coins are saved here; experience points are saved as they are earned in
		// ScoreUpdate.
		coins += earnedMoney;
		totalScore += earnedMoney;
		earnedMoney = 0;
		
		PlayerPrefs.SetInt("Coins", coins);
	}
	
	/// <summary>
	/// Wired to each spawned zombie's ZombieManager.OnZombieDeath. It updates the alive and kill
	/// counters that decide when the wave ends.
	/// </summary>
	public void OnZombieDeath(Vector3 position){
		//evaluate health pack spawn
		totalKilledZombies += 1;
		numberOfKilledZombies += 1;
		currentNumberOfZombies -= 1;
		// The kit drops at most once per wave, when this wave's kill count equals healthPackZombie
		// exactly; StartNewWave clears firstAidKitDropped.
		if(!firstAidKitDropped && numberOfKilledZombies == healthPackZombie){
			InstantiateFirstAidKit(position);
		}
		//NetworkSWAT
		if(!isSinglePlayer)
			NetworkManager.CallRPCOthers("UpdateStats", accumNumberOfZombies, targetNumberOfZombies, currentNumberOfZombies, numberOfKilledZombies, totalKilledZombies);
	}
	
	/// <summary>
	/// Points equal the damage dealt plus Constants.KillScore when the hit killed. Offline they go
	/// straight to ScoreUpdate; online they go as an RPC to the player with ID whoHit, so the
	/// shooter's own client updates its money.
	/// </summary>
	public void AddScore(int whoHit, float damage, bool killed)
	{
		float totalScore = damage + ((killed) ? Constants.KillScore : 0.0f);
		int totalKills = ((killed) ? 1 : 0);
		
		if(isSinglePlayer)
			ScoreUpdate(totalScore, totalKills);
		else{
			// The local totalScore here shadows the field of the same name and holds only this
			// hit's points.
			PhotonPlayer whoPlayer = PhotonPlayer.Find(whoHit);
			NetworkManager.CallRPCPlayer("ScoreUpdate", whoPlayer, totalScore, totalKills);
		}
	}
	
	
	/// <summary>
	/// Sets the enabled flag of every touch control from the current state; call it after any
	/// change to state, pause, the shop or the repair area. In the blocked states every control is
	/// off, including the pause button.
	/// </summary>
	public void UpdateButtons(){
		if(isPaused || shopManager.isShopOn || levelState == LevelState.Disconnect || levelState == LevelState.End || levelState == LevelState.MultiplayerDeath || levelState == LevelState.Paused){
			reloadButton.enable = false;
			fireButton.enable = false;
			secondaryFireButton.enable = false;
			moveJoystick.enable = false;
			pauseButton.enable = false;
			shopButton.enable = false;
			talkButton.enable = false;
			repairButton.enable = false;
			switchWeaponsButton.enable = false;
			healthPackButton.enable = false;
			skipButton.enable = false;
		}
		else{
			// The repair and weapon-switch buttons are never enabled together.
			repairButton.enable = isPlayerInRepairArea;
			switchWeaponsButton.enable = !isPlayerInRepairArea;
			talkButton.enable = !isSinglePlayer;
			moveJoystick.enable = true;
			pauseButton.enable = true;
			reloadButton.enable = true;
			// The shop is open only before the first wave and during breaks, and firing is off in
			// exactly those states. Skipping the break is offered only offline.
			shopButton.enable = (levelState == LevelState.Starting || levelState == LevelState.BetweenWaves);
			skipButton.enable = (isSinglePlayer && levelState == LevelState.BetweenWaves);
			fireButton.enable = !(levelState == LevelState.Starting || levelState == LevelState.BetweenWaves);
			secondaryFireButton.enable = !(levelState == LevelState.Starting || levelState == LevelState.BetweenWaves);
			healthPackButton.enable = (healthPacks > 0 && fpsPlayer.hitPoints <= 50f);
		}
	}
	
	/// <summary>
	/// Same health-pack test as UpdateButtons, plus a pause check. It updates only that one button,
	/// for use after a heal or a hit.
	/// </summary>
	public void CheckHealthPackButton(){
		if(healthPacks > 0 && fpsPlayer.hitPoints <= 50f && !isPaused)
			healthPackButton.enable = true;
		else
			healthPackButton.enable = false;
	}
	
	/// <summary>
	/// The flag is stored even while paused, so the next UpdateButtons applies it after resume.
	/// </summary>
	public void ToggleSwitchRepair(bool isInRepairArea){
		isPlayerInRepairArea = isInRepairArea;
		if(!isPaused){
			if(isInRepairArea){
				repairButton.enable = true;
				switchWeaponsButton.enable = false;
			}
			else{
				repairButton.enable = false;
				switchWeaponsButton.enable = true;
			}	
		}
	}
	
	/// <summary>
	/// Affects only the master or offline break timer; non-master clients always count the break at
	/// normal speed.
	/// </summary>
	public void ToggleFastBreak(bool isOn){
		if(isOn){
			betweenWavesTimerMultiplier = Constants.BetweenWavesFast;
		}
		else{
			betweenWavesTimerMultiplier = 1f;
		}
	}
	
	/// <summary>
	/// Reloads coins from PlayerPrefs, so a spend saved elsewhere, such as by the shop, shows here.
	/// </summary>
	public void UpdateCoins(){
		coins = PlayerPrefs.GetInt("Coins");
	}
	
	
	/////////////////////
	//MULTIPLAYER METHODS
	/////////////////////
	//open the room for all other player to connect
	public void OpenRoom(){
		// Reopens and relists the room only when it exists and is not full.
		if(PhotonNetwork.room != null && PhotonNetwork.room.playerCount != PhotonNetwork.room.maxPlayers){
			Debug.Log("Room Available");
			PhotonNetwork.room.open = true;
			PhotonNetwork.room.visible = true;
		}
	}
	
	/// <summary>
	/// Applies state sent by the master. A masterClient of -1 keeps the current master, and
	/// PingManager records ping data on every call.
	/// </summary>
	public void SetLevelInfo(LevelState state, int waveNumber, float timer = 0, int masterClient = -1){
		levelState = state;
		currentWave = waveNumber;
		levelTimer = timer;
		if(masterClient != -1)
			master = masterClient;
		PingManager.me.RecordPingData();
		switch(levelState){
			// Runs the same local steps as StartBreakBetweenWaves on this client: reset the bar,
			// bank the money, request an ad and revive if dead.
			case LevelState.BetweenWaves:{
				betweenWavesTimer = 0;
				UpdateButtons();
				TransferToShopAccount();
				RequestFullscreenAd();
				if(fpsPlayer.hitPoints < 1.0f){
					RevivePlayer();
				}
				break;
			}
			case LevelState.PlayingWave:{
				isRevived = false;
				shopManager.isShopOn = false;
				UpdateButtons();
				waveGUIText.text = "Wave " + currentWave;
				wave.SetActive(true);
				break;
			}
			case LevelState.End:{
				TransferToShopAccount();
				break;
			}
		}
	}
	
	/// <summary>
	/// A price equal to the balance is allowed; the price is compared as a float against the int
	/// coins.
	/// </summary>
	public bool CanPlayerBuy(float price){
		return (price <= coins);
	}
	
	/// <summary>
	/// Adds a hit's points to this player's money and experience. Example: 37.2 points round up to
	/// 38, or 76 with double score. Experience is saved at once; money waits for
	/// TransferToShopAccount.
	/// </summary>
	public void ScoreUpdate(float scoreAdd, int killAdd){
		totalKilledZombiesByMe += killAdd;
		earnedMoney += Mathf.CeilToInt(scoreAdd) * ((hasDoubleScore) ? 2 : 1);
		experiencePoints += Mathf.CeilToInt(scoreAdd) * ((hasDoubleScore) ? 2 : 1);
		PlayerPrefs.SetInt("ExperiencePoints", experiencePoints);
	}
	/// <summary>
	/// Sets the drop flag first, so a second kill on the same frame cannot drop another kit.
	/// </summary>
	public void InstantiateFirstAidKit(Vector3 position){
		firstAidKitDropped = true;
		// The kit appears one unit above the zombie's death position.
		position.y += 1;
		//singleplayer
		if(isSinglePlayer){
			Instantiate(firstAidKit, position, Quaternion.identity);
		}
		else{
			PhotonNetwork.Instantiate("FirstAidKit", position, Quaternion.identity, 0);
		}
	}
	
	/// <summary>
	/// Online, only the local controls are blocked, because time keeps running for everyone.
	/// </summary>
	public void ToggleGame(){
		isPaused = !isPaused;
		UpdateButtons();
		if(isSinglePlayer)
			Time.timeScale = (isPaused) ? 0 : 1;
	}

	/// <summary>
	/// A positive timer replaces the local levelTimer, so every client shows the same time on the
	/// end screen. Earnings are banked without the transfer banner, and time is frozen.
	/// </summary>
	public void EndGame(float timer){
		levelState = LevelState.End;
		
		if(timer > 0)
			levelTimer = timer;
		
		TransferToShopAccount(false);
		Time.timeScale = 0;
		UpdateButtons();
		RequestFullscreenAd();
		
		if(isSinglePlayer)
			isAdColonyAdAvailable = Utility.IsAdColonyRewardAdAvailable();
		
	}
	
	/// <summary>
	/// Lifts the player one unit before reviving, then tells all clients it is alive, hides the
	/// watch camera and shows the player again.
	/// </summary>
	public void RevivePlayer(bool isPaidRevive = false){
		player.transform.position += new Vector3(0,1,0);
		fpsPlayer.Revive(isPaidRevive);
		NetworkSWAT.pView.RPC("UpdatePlayerState", PhotonTargets.All, true);
		watchCam.SetActive(false);
		player.SetActive(true);
		UpdateButtons();
	}
	
	/// <summary>
	/// Offline revive: clears the fade, resumes play and time, and respawns the player at the spawn
	/// point with the greatest total distance to all NetworkZombie objects.
	/// </summary>
	public void RevivePlayerSingle(){
		//revive the player
		LevelLoadFade.me.DestroyFade();
		levelState = LevelState.PlayingWave;
		fpsPlayer.Revive();
		Time.timeScale = 1;
		//spawn the player at the point farthest from the zombies
		NetworkZombie[] zombie = FindObjectsOfType<NetworkZombie>();
		int playerSpawnPointSelected = UnityEngine.Random.Range(0, playerSpawnPoints.Count);
		float longestDistance = 0f;
		float currentDistance = 0f;
		
		for(int a = 0; a < playerSpawnPoints.Count; a += 1){
			currentDistance = 0f;
			for(int b = 0; b < zombie.Length; b += 1){
				currentDistance += Vector3.Distance(playerSpawnPoints[a].position, zombie[b].transform.position);
			}
			// Example: totals of 30 and 50 for two points choose the second. Ties keep the earlier
			// point.
			if(currentDistance > longestDistance)
			{
				longestDistance = currentDistance;
				playerSpawnPointSelected = a;
			}
		}
		playerSpawnPoint = playerSpawnPoints[playerSpawnPointSelected];
		
		// The nested FPS and Player children are moved instead of the root, and the look is
		// corrected to the new rotation afterwards.
		player.transform.FindChild("FPS").FindChild("Player").position = playerSpawnPoint.position;
		player.transform.FindChild("FPS").FindChild("Player").rotation = playerSpawnPoint.rotation;
		player.GetComponentInChildren<SmoothMouseLook>().CorrectLook();
		player.SetActive(true);
		UpdateButtons();
	}
	
	/// <summary>
	/// Online death: marks this player dead on all clients and passes on the master role if held.
	/// It then moves the watch camera to a random watch point and hides the player.
	/// </summary>
	public void KillMySelfMultiplayer(){
		levelState = LevelState.MultiplayerDeath;
		LevelLoadFade.me.DestroyFade();
		NetworkSWAT.pView.RPC("UpdatePlayerState", PhotonTargets.All, false);
		
		//transfer master role
		if(IsMasterClient()){
			// Handing off here lets the wave logic continue on a living client.
			NetworkManager.ForceChangeMaster(true);
		}
		
		// Sampled now for DrawMultiplayerDeath's free-revive button.
		isAdColonyAdAvailable = Utility.IsAdColonyRewardAdAvailable();
		
		watchCam.SetActive(true);
		// Position and rotation come from the same randomly drawn watch point.
		Transform watchPosition = watchPositions[UnityEngine.Random.Range(0, watchPositions.Count)];
		watchCam.transform.position = watchPosition.position;
		watchCam.transform.rotation = watchPosition.rotation;
		UpdateButtons();
		player.SetActive(false);
		RequestFullscreenAd();
	}
	
	/// <summary>
	/// Keeps activePlayers in step with alive and dead reports, ignoring repeats. When no one is
	/// left alive, the master broadcasts GameIsOver with its timer and closes and hides the room.
	/// </summary>
	public void UpdatePlayerState(Transform playerTransform, bool alive){
		if(alive){
			if(!activePlayers.Contains(playerTransform)){
				activePlayers.Add(playerTransform);
			}
		}
		else{
			if(activePlayers.Contains(playerTransform)){
				activePlayers.Remove(playerTransform);
			}
		}
		
		if(activePlayers.Count == 0 && IsMasterClient()){
			NetworkManager.CallRPCAll("GameIsOver", levelTimer);
			if(PhotonNetwork.room != null){
				PhotonNetwork.room.visible = false;
				PhotonNetwork.room.open = false;	
			}
		}
	}
	
	/// <summary>
	/// Starts from the local player's custom property table, adds the wave and level keys, and
	/// sends the table to the room. Does nothing offline.
	/// </summary>
	private void UpdateRoomProperties(){
		if(!isSinglePlayer){
			ExitGames.Client.Photon.Hashtable customProps = GetOrCreateCustomProps();
			customProps["wave"] = currentWave;
			customProps["level"] = currentLevel;
			PhotonNetwork.room.SetCustomProperties(customProps);
		}
	}
	
	//STATIC SYNC
	
	public void ReceiveGameData(LevelData levelData){
		// Overwrites the whole level state at once, taking the same set of values that
		// OnPhotonPlayerConnected sends with DeployData, and then refreshes the controls for the
		// received state.
		levelTimer = levelData.LevelTimer;
		startTimer = levelData.StartTimer;
		zombieSpawnTimer = levelData.ZombieSpawnTimer;
		betweenWavesTimer = levelData.BetweenWavesTimer;
		currentWave = levelData.CurrentWave;
		accumNumberOfZombies = levelData.AccumNumberOfZombies;
		targetNumberOfZombies = levelData.TargetNumberOfZombies;
		currentNumberOfZombies = levelData.CurrentNumberOfZombies;
		numberOfKilledZombies = levelData.NumberOfKilledZombies;
		totalKilledZombies = levelData.TotalKilledZombies;
		levelState = (LevelState)(levelData.LevelState);
		firstAidKitDropped = levelData.FirstAidKitDropped;
		isBossSpawned = levelData.IsBossSpawned;
		levelInitialized = levelData.LevelInitialized;
		UpdateButtons();
	}
	
	/// <summary>
	/// Returns the local player's table, or a new empty one when it has none.
	/// </summary>
	private ExitGames.Client.Photon.Hashtable GetOrCreateCustomProps(){
		ExitGames.Client.Photon.Hashtable customProps = PhotonNetwork.player.customProperties;
		if(customProps == null){
			customProps = new ExitGames.Client.Photon.Hashtable();
		}
		return customProps;
	}
	
	#endregion
	
	#region GUI Methods
	void OnGUI(){
		GUI.skin = skin;
		
		//if your fpsplayer initialization is not set
		if((isSinglePlayer) || (!isSinglePlayer && PhotonNetwork.inRoom && fpsPlayer != null && playerWeapons != null))
		{
			//time is paused, in shop, or gameover will show the pause menu
			if(isPaused){
				// The pause menu takes precedence over every other state's screen. Online, nothing
				// is drawn until the player's FPS and weapon components exist.
				DrawPauseGUI();
			}
			else if(guiOn==true)
			{
				switch(levelState){
					case LevelState.BetweenWaves:{
						DrawPlayingGUI("Break", true);
						break;
					}
					case LevelState.PlayingWave:{
						DrawPlayingGUI(string.Empty, false);
						break;
					}
					case LevelState.End:{
						DrawEndGUI();
						break;
					}
					case LevelState.Starting:{
						DrawPlayingGUI("Get Ready For Action", true);
						break;
					}
					case LevelState.MultiplayerDeath:{
						DrawMultiplayerDeath();
						break;
					}
				}
			}
		}
		// Drawn outside the checks above, so it shows even before a player exists.
		if(levelState == LevelState.Disconnect){
			DrawDisconnectGUI();
		}
	}
	
	/// <summary>
	/// Death screen online: a menu button, an instant revive when the player owns any, and a free
	/// revive through a reward ad.
	/// </summary>
	void DrawMultiplayerDeath(){
		//texts
		GUI.skin.label.fontSize = xLargeFontSize;
		GUI.skin.button.fontSize = xLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(gridWidth * 5, gridHeight * 4, gridWidth * 30, gridHeight * 4), "YOU WILL BE REVIVED IF TEAM\nCAN MAKE IT TO NEXT WAVE");
		
		//pause button
		if(!isPaused && GUI.Button(new Rect(gridWidth * 1, gridHeight * 1, gridWidth * 5, gridHeight * 3), "MENU")){
			ToggleGame();
		}
		
		// Instant revives take precedence over nothing; both buttons can show together.
		if(instantRevives > 0 && GUI.Button(new Rect(gridWidth * 10, gridHeight * 8, gridWidth * 20, gridHeight * 3), "INSTANT REVIVE x " + instantRevives)){
			UseInstantRevive();
		}
		
		// isRevived allows one free ad revive per wave, since StartNewWave (and SetLevelInfo on
		// clients) clears it. isAdShown blocks a double tap while the ad is starting.
		if(!isRevived && isAdColonyAdAvailable && !isAdShown && GUI.Button(new Rect(gridWidth * 10, gridHeight * 14, gridWidth * 20, gridHeight * 3), new GUIContent(" WATCH & FREE REVIVE", videoTex))){
			if(Utility.IsAdColonyRewardAdAvailable()){
				isAdShown = true; 
				StartCoroutine(ShowRewardAd());
			}
		}
		
		// "OR" appears only when both revive buttons are on screen.
		if(instantRevives > 0 && !isRevived && isAdColonyAdAvailable && !isAdShown){
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 11, gridWidth * 20, gridHeight * 3), "OR");	
		}
	}
	
	/// <summary>
	/// The yield delays the ad until a later frame, so it starts outside the OnGUI call that
	/// requested it.
	/// </summary>
	IEnumerator ShowRewardAd(){
		yield return new WaitForSeconds(0f);
		Utility.ShowAdColonyRewardAd();
	}
	
	/// <summary>
	/// The saved count is reduced before the revive, and the state returns to PlayingWave so the
	/// controls enable.
	/// </summary>
	void UseInstantRevive(){
		instantRevives -= 1;
		PlayerPrefs.SetInt("InstaRevive", instantRevives);
		levelState = LevelState.PlayingWave;
		RevivePlayer(true);
	}
	
	/// <summary>
	/// Spends one pack, saves the count, and heals by Constants.FirstAidKitButtonHeal, then
	/// rechecks the button for the new health.
	/// </summary>
	public void UseHealthPack(){
		healthPacks -= 1;
		PlayerPrefs.SetInt("HealthPack", healthPacks);
		fpsPlayer.HealPlayer(Constants.FirstAidKitButtonHeal, Constants.FirstAidKitButtonHeal);
		CheckHealthPackButton();
	}
	
	/// <summary>
	/// HUD for play, start and break: the break progress bar, a state caption, and the health,
	/// ammo, kill and money readouts.
	/// </summary>
	void DrawPlayingGUI(string levelStateString, bool showWave = true){
		if(fpsPlayer != null && !isPaused)
		{
			// Clamped to 1 so the bar never overflows; it is used for drawing only.
			float timerRatio = Mathf.Min(1.0f, betweenWavesTimer/Constants.BetweenWavesTimeout);
			if(levelState == LevelState.BetweenWaves){
				GUI.DrawTexture(new Rect(gridWidth * 12.5f, gridHeight * 0.1f, gridWidth * 15, gridHeight * 0.2f), timerBgTex);
				GUI.DrawTexture(new Rect(gridWidth * 12.5f, gridHeight * 0.1f, gridWidth * 15 * timerRatio, gridHeight * 0.2f), timerTex);
			}
			
			//text
			GUI.skin.label.fontSize = ((Screen.height * 2)/20);
			// The caption font is a tenth of the screen height.
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			if(showWave){
				// A full bar during a break means this client is waiting for the master to start
				// the next wave.
				GUI.Label(new Rect(0, 20, Screen.width, 100), (levelStateString == "Break" && timerRatio > 0.999f) ? "waiting for others" : levelStateString);
			}
			
			GUI.skin.label.alignment = TextAnchor.LowerLeft;
			
			if(!shopManager.isShopOn){
				if(isSinglePlayer){
					GUI.DrawTexture(new Rect(gridHeight * 0.3f, gridHeight * 18.1f, gridHeight * 1.6f, gridHeight * 1.6f), healthTexture);
					GUI.Label(new Rect(gridHeight * 2.2f, gridHeight * 17.9f, gridWidth * 40, gridHeight * 2.0f), ((int)fpsPlayer.hitPoints).ToString());
				}
				else{
					// Online, the health icon and number are shifted right by 1.6 grid heights.
					GUI.DrawTexture(new Rect(gridHeight * 1.9f, gridHeight * 18.1f, gridHeight * 1.6f, gridHeight * 1.6f), healthTexture);
					GUI.Label(new Rect(gridHeight * 3.8f, gridHeight * 17.9f, gridWidth * 40, gridHeight * 2.0f), ((int)fpsPlayer.hitPoints).ToString());
				}
				
				GUI.skin.label.alignment = TextAnchor.LowerRight;
				GUI.DrawTexture(new Rect(gridWidth * 40-gridHeight * 1.9f, gridHeight * 18.1f, gridHeight * 1.6f, gridHeight * 1.6f), ammoTexture);
				GUI.Label(new Rect(0f, gridHeight * 17.9f, gridWidth * 40 - gridHeight * 2.2f, gridHeight * 2.0f), playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft + "/" + playerWeapons.CurrentWeaponBehaviorComponent.ammo);
				GUI.skin.label.alignment = TextAnchor.UpperRight;
				if(isSinglePlayer){
					GUI.Label(new Rect(0f, 0 * gridHeight, gridWidth * 40 - gridHeight * 2.2f, gridHeight * 1.6f), totalKilledZombies.ToString());
				}
				else{
					// Online, this shows this player's kills over the team's total.
					GUI.Label(new Rect(0f, 0 * gridHeight, gridWidth * 40 - gridHeight * 2.2f, gridHeight * 1.6f), totalKilledZombiesByMe + "/" + totalKilledZombies);
				}
				GUI.Label(new Rect(gridWidth * 40-gridHeight * 1.9f, 0 * gridHeight, gridHeight * 1.6f, gridHeight * 1.6f), killTexture);
				GUI.Label(new Rect(gridWidth * 40-gridHeight * 1.9f, gridHeight * 1.8f, gridHeight * 1.6f, gridHeight * 1.6f), moneyTexture);
				GUI.Label(new Rect(0f, gridHeight * 1.8f, gridWidth * 40 - gridHeight * 2.2f, gridHeight * 1.6f), earnedMoney.ToString());
				GUI.skin.label.alignment = TextAnchor.LowerLeft;
				
				// The pack count is shown under the same condition that enables the health-pack
				// button.
				if(healthPacks > 0 && fpsPlayer.hitPoints <= 50f){
					GUI.skin.label.alignment = TextAnchor.LowerRight;
					GUI.Label(new Rect(0f, gridHeight * 7f, gridWidth * 35, gridHeight * 2.0f), healthPacks + "x");
				}
			}
		}
	}
	
	/// <summary>
	/// Offline, the pause menu offers resume, restart and menu. Online, it only warns, resumes or
	/// leaves the room, because play continues.
	/// </summary>
	void DrawPauseGUI(){
		GUI.skin.button.fontSize = xLargeFontSize;
		if(isSinglePlayer){
			if(GUI.Button(new Rect(gridWidth * 12, gridHeight * 5, gridWidth * 16, gridHeight * 3), "RESUME")){
				ToggleGame();
			}
			if(GUI.Button(new Rect(gridWidth * 12, gridHeight * 9, gridWidth * 16, gridHeight * 3), "RESTART")){
				Application.LoadLevel("loading");
			}
			if(GUI.Button(new Rect(gridWidth * 12, gridHeight * 13, gridWidth * 16, gridHeight * 3), "MAIN MENU")){
				Application.LoadLevel("menu");
			}
		}
		else{
			// Leaving sets isLeaving before the scene change, so OnLeftRoom does not take the
			// Disconnect path.
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.label.fontSize = xLargeFontSize;
			GUI.Label(new Rect(gridWidth * 6, gridHeight * 3, gridWidth * 28, gridHeight * 4), "WARNING:\nONLINE GAMES CANNOT BE PAUSED!");
			if(GUI.Button(new Rect(gridWidth * 12, gridHeight * 9, gridWidth * 16, gridHeight * 3), "RESUME")){
				ToggleGame();
			}
			if(GUI.Button(new Rect(gridWidth * 12, gridHeight * 13, gridWidth * 16, gridHeight * 3), "LEAVE GAME")){
				PhotonNetwork.LeaveRoom();
				isLeaving = true;
				Application.LoadLevel("menu");
			}
		}
	}
	
	/// <summary>
	/// End screen: wave, time, banked money and kills; online it also shows the team's kills.
	/// Offline it also offers a restart and one way to revive.
	/// </summary>
	void DrawEndGUI(){
		GUI.skin.label.fontSize = xLargeFontSize;
		GUI.skin.button.fontSize = xLargeFontSize;
		if(!isSinglePlayer){
			GUI.Box(new Rect(gridWidth * 7, gridHeight * 3, gridWidth * 26, gridHeight * 14), string.Empty);
			//labels
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 5, gridWidth * 20, gridHeight * 3), "Wave: ");
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 6.5f, gridWidth * 20, gridHeight * 3), "Total Time : ");
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 8, gridWidth * 20, gridHeight * 3), "Earned Money : ");
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 9.5f, gridWidth * 20, gridHeight * 3), "Zombies Killed: ");
			GUI.skin.label.alignment = TextAnchor.UpperRight;
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 5, gridWidth * 20, gridHeight * 3), currentWave.ToString());
			// Formats as minutes and seconds: 125.7 seconds shows 02:05.
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 6.5f, gridWidth * 20, gridHeight * 3), (Mathf.FloorToInt(levelTimer/60).ToString("00") + ":" + Mathf.FloorToInt(levelTimer%60).ToString("00")));
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 8, gridWidth * 20, gridHeight * 3), "©" + totalScore.ToString());
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 9.5f, gridWidth * 20, gridHeight * 3), totalKilledZombiesByMe.ToString());
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 11, gridWidth * 20, gridHeight * 3), "Total Zombies Killed: ");
			GUI.skin.label.alignment = TextAnchor.UpperRight;
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 11, gridWidth * 20, gridHeight * 3), totalKilledZombies.ToString());
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			
			if(GUI.Button(new Rect(gridWidth * 16, gridHeight * 13, gridWidth * 8, gridHeight * 3), "MAIN MENU")){
				PhotonNetwork.LeaveRoom();
				isLeaving = true;
				Application.LoadLevel("menu");
			}
		}
		else{
			GUI.Box(new Rect(gridWidth * 7, gridHeight * 1.5f, gridWidth * 26, gridHeight * 17), string.Empty);
			//labels
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 3.5f, gridWidth * 20, gridHeight * 3), "Wave: ");
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 5, gridWidth * 20, gridHeight * 3), "Total Time : ");
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 6.5f, gridWidth * 20, gridHeight * 3), "Earned Money : ");
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 8, gridWidth * 20, gridHeight * 3), "Zombies Killed: ");
			GUI.skin.label.alignment = TextAnchor.UpperRight;
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 3.5f, gridWidth * 20, gridHeight * 3), currentWave.ToString());
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 5, gridWidth * 20, gridHeight * 3), (Mathf.FloorToInt(levelTimer/60).ToString("00") + ":" + Mathf.FloorToInt(levelTimer%60).ToString("00")));
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 6.5f, gridWidth * 20, gridHeight * 3), "©" + totalScore.ToString());
			GUI.Label(new Rect(gridWidth * 10, gridHeight * 8, gridWidth * 20, gridHeight * 3), totalKilledZombiesByMe.ToString());
			
			if(GUI.Button(new Rect(gridWidth * 10, gridHeight * 11, gridWidth * 9.5f, gridHeight * 3), "RESTART")){
				Application.LoadLevel("loading");
			}
			if(GUI.Button(new Rect(gridWidth * 20.5f, gridHeight * 11, gridWidth * 9.5f, gridHeight * 3), "MAIN MENU")){
				Application.LoadLevel("menu");
			}
			// Offline, an instant revive takes precedence over the ad; without one, the ad button
			// shows, or a disabled copy when no ad can be used.
			if(instantRevives > 0)
			{
				if(GUI.Button(new Rect(gridWidth * 10, gridHeight * 14.5f, gridWidth * 20, gridHeight * 3), "USE INSTANT REVIVE x" + instantRevives)){
					instantRevives -= 1;
					PlayerPrefs.SetInt("InstaRevive", instantRevives);
					RevivePlayerSingle();
				}
			}
			else if(!isRevived && isAdColonyAdAvailable && !isAdShown){
				if(GUI.Button(new Rect(gridWidth * 10, gridHeight * 14.5f, gridWidth * 20, gridHeight * 3), new GUIContent("WATCH & FREE REVIVE", videoTex))){
					if(Utility.IsAdColonyRewardAdAvailable()){
						isAdShown = true; 
						// EndGame set timeScale to 0; time is restored first so the coroutine's
						// WaitForSeconds, which runs on scaled time, can finish.
						Time.timeScale = 1;
						StartCoroutine(ShowRewardAd());
					}
				}
			}else{
				// Disabling GUI for one call greys out just this button, then turns GUI back on
				// for later controls.
				GUI.enabled = false;
				GUI.Button(new Rect(gridWidth * 10, gridHeight * 14.5f, gridWidth * 20, gridHeight * 3), new GUIContent("WATCH & FREE REVIVE", videoTex));
				GUI.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Full-screen notice while Update counts down to the menu.
	/// </summary>
	void DrawDisconnectGUI(){
		GUI.skin.label.fontSize = xLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(gridWidth * 2, gridHeight * 2, gridWidth * 36, gridHeight * 16), string.Empty);
		GUI.Label(new Rect(gridWidth * 2, gridHeight * 2, gridWidth * 36, gridHeight * 16), "DISCONNECTED FROM ROOM\nRETURNING TO MENU...");
	}
	#endregion
	
	#region Threading Methods
	
	/// <summary>
	/// Unity calls this when the app goes to or returns from the background, which also happens
	/// while a full-screen ad covers it.
	/// </summary>
	void OnApplicationPause(bool pause){
		PauseFunctions(pause);
	}
	
	/// <summary>
	/// Online, a pause with no ad showing drops the Photon connection. A pause during an ad freezes
	/// the message queue and starts the watchdog, and the matching resume restarts the queue and
	/// stops the watchdog. Whenever resumed while not connected, the menu loads.
	/// </summary>
	void PauseFunctions(bool pause){
		// Audio is paused only when sound is saved as off; this method never unpauses it.
		if(pause && PlayerPrefs.GetInt("IsSoundOn") == 0){
			AudioListener.pause = true;
		}
		if(!isSinglePlayer){
			if(PhotonNetwork.connected){
				if(pause){
					// isAdShown is set by the ad callbacks and the reward-ad buttons before the ad
					// takes focus.
					if(!isAdShown){
						PhotonNetwork.Disconnect();
					}else{
						//Activate thread for backup purpose
						PhotonNetwork.isMessageQueueRunning = false;
						StartWatchDogThread();
					}
				}
				else if(isAdShown){
					// Reached only on a resume with an ad flagged.
					PhotonNetwork.isMessageQueueRunning = true;
					AbortWatchDogThread();
				}
			}
			else
				Application.LoadLevel("menu");
		}
		// Any resume clears the ad flag, so the next pause without an ad disconnects again.
		if(!pause){
			isAdShown = false;
		}
	}
	
	/// <summary>
	/// An app quitting while an ad is flagged keeps its connection here.
	/// </summary>
	void OnApplicationQuit(){
		if(!isAdShown && PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}
	}
	
	/// <summary>
	/// A background thread does not keep the process alive on exit.
	/// </summary>
	void StartWatchDogThread(){
		watchDogThread = new Thread(WatchDogLoop);
		watchDogThread.IsBackground = true;
		watchDogThread.Start();
	}
	
	/// <summary>
	/// Abort raises ThreadAbortException in the sleeping thread, which WatchDogLoop's catch
	/// absorbs.
	/// </summary>
	void AbortWatchDogThread(){
		if(watchDogThread != null){
			watchDogThread.Abort();
			watchDogThread = null;
		}
	}
	
	/// <summary>
	/// If the app stays in the background past Constants.WatchDogDisconnectionTimeout seconds, this
	/// restarts the queue and disconnects. An abort before then ends in the catch with only a log.
	/// </summary>
	void WatchDogLoop() {
		try{
			// The constant is in seconds; Thread.Sleep takes milliseconds.
			Thread.Sleep(Constants.WatchDogDisconnectionTimeout * 1000);
			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.Disconnect();
			Debug.Log("Photon Disconnected Due To Background Inactivity");
		}
		catch{
			// Any exception, including the abort, ends here.
			Debug.Log("Background Thread Abort");
		}
	}
	
	/// <summary>
	/// Ignored while an ad is flagged. Otherwise it enters the Disconnect state, hides the player,
	/// shows a random watch view and restarts the countdown that Update uses to load the menu.
	/// </summary>
	void Disconnect(){
		if(!isAdShown){
			levelState = LevelState.Disconnect;
			UpdateButtons();
			if(player != null)
				player.SetActive(false);
			watchCam.SetActive(true);
			Transform watchPosition = watchPositions[UnityEngine.Random.Range(0, watchPositions.Count)];
			watchCam.transform.position = watchPosition.position;
			watchCam.transform.rotation = watchPosition.rotation;
			disconnectTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// Stores the new master's ID; IsMasterClient uses it from then on.
	/// </summary>
	public void SetMaster(int masterId){
		master = masterId;
	}
	
	/// <summary>
	/// True only when the local Photon ID equals the stored master ID, which can differ from
	/// Photon's own master client.
	/// </summary>
	public bool IsMasterClient(){
		return (PhotonNetwork.player.ID == master);
	}
	
	#endregion
	
	#region GameLog Methods
	
	/// <summary>
	/// When the log is empty or nearly so, the removal timer restarts, so a new first line stays up
	/// for the full timeout.
	/// </summary>
	public void AddTextToGameLog(string text){
		if(gameLog.text.Length <= 2){
			gameLogTimer = 0.0f;
		}
		gameLog.text += text + "\n";
	}
	
	/// <summary>
	/// Drops text up to and including the first newline; a log with no newline is left as it is.
	/// </summary>
	private void DeleteLineFromGameLog(){
		int newLine = gameLog.text.IndexOf("\n");
		if(newLine != -1)
			if(gameLog.text.Length > newLine)
				gameLog.text = gameLog.text.Substring(newLine + 1);
	}
	#endregion
	
	#region Photon Implementation
	
	/// <summary>
	/// Online only. It refreshes the player count and logs the join; the master then sends its full
	/// level state to the newcomer only, so their counters and timers match.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
		//update the new number of players
		numberOfPlayers = PhotonNetwork.playerList.Length;
		
		//report new player
		AddTextToGameLog(newPlayer.name + " joined the game");
		
		//deploy the level info to sync new player
		if(IsMasterClient()){
			NetworkManager.CallRPCPlayer("DeployData", newPlayer, levelTimer, startTimer, zombieSpawnTimer, betweenWavesTimer, currentWave, accumNumberOfZombies, targetNumberOfZombies, currentNumberOfZombies, numberOfKilledZombies, totalKilledZombies, levelState, firstAidKitDropped, isBossSpawned, levelInitialized);
		}
	}
	
	/// <summary>
	/// Refreshes the player count and logs the departure; the master role is not changed here.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer){
		//update the new number of players
		numberOfPlayers = PhotonNetwork.playerList.Length;
		
		//report player left
		AddTextToGameLog(otherPlayer.name + " left the game");
	}
	
	/// <summary>
	/// Goes through Disconnect, so an ad that is showing suppresses the Disconnect state.
	/// </summary>
	void OnDisconnectedFromPhoton(){
		Disconnect();
	}
	
	/// <summary>
	/// A leave started by this client sets isLeaving and skips the Disconnect path.
	/// </summary>
	void OnLeftRoom(){
		if(!isLeaving)
			Disconnect();
	}
	
	/// <summary>
	/// Puts the cached name back on a new connection.
	/// </summary>
	void OnConnectedToPhoton(){
		PhotonNetwork.player.name = playerName;
	}
	
	/// <summary>
	/// Casts the number to a LevelState, then revives the local player.
	/// </summary>
	public void SetRoomState(int newRoomState){
		levelState = ((LevelState) newRoomState);
		RevivePlayer();
	}
	
	/// <summary>
	/// Empty handler; it is assigned in OnEnable only for AdColony's completion callback.
	/// </summary>
	void OnAdColonyAdViewed(bool ad_shown){
	}
	
	/// <summary>
	/// On a completed reward ad, the free revive for this wave is used. Offline it revives at once;
	/// online it asks the master through GetRoomState, sending this player's ID.
	/// </summary>
	void OnAdColonyRewardViewed(bool ad_shown, string name, int amount){
		if(ad_shown){
			isRevived = true;
			if(isSinglePlayer){
				RevivePlayerSingle();
			}
			else{
				NetworkManager.CallRPCMaster("GetRoomState", PhotonNetwork.player.ID);
			}
		}
	}

	
	/// <summary>
	/// At most one request per Constants.MinInterstitialAdShowDelay seconds; calls inside that
	/// window do nothing.
	/// </summary>
	private void RequestFullscreenAd(){
		if(Time.time > lastAdShowTime + Constants.MinInterstitialAdShowDelay){
			lastAdShowTime = Time.time;
			Utility.RequestAdmobInterstitial();
		}
	}
	
	/// <summary>
	/// Flags the ad before showing it, so the app pause it causes takes the watchdog path in
	/// PauseFunctions instead of disconnecting.
	/// </summary>
	void AdMob_interstitialReceivedAdEvent(){
		isAdShown = true;
		Utility.ShowAdmobInterstitial();
	}
	
	#endregion
}
