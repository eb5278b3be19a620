/*
 * Runs the game's front menu as a state machine. Awake loads settings from PlayerPrefs and sizes a
 * layout grid from the screen. OnGUI draws whichever screen menuState names, and Update handles
 * Escape, scroll momentum, joystick binding and touch input. A click changes menuState during one
 * GUI pass, so the next pass draws the new screen. For co-op it connects to Photon, keeps the room
 * list it receives, filters it about once a second, and joins or creates a room before
 * OnJoinedRoom loads the "loading" scene. If an ad pauses the app, a background watchdog thread
 * disconnects Photon once a set time has passed.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Assigned this instance in Awake, so when more than one MenuManager wakes, the last one to
	/// wake is the one stored.
	/// </summary>
	public static MenuManager me ;
	/// <summary>
	/// Holds the purchase state, the buy list scroll and the Buy screen drawing; this class also
	/// reads its removeAds flag to push several layouts down by two grid rows.
	/// </summary>
	public MenuShopManager menuShopManager;
	
	/// <summary>
	/// PNG textures.
	/// </summary>	
	/// 
	public GUISkin skin;
	public Texture2D comingSoon;
	public Texture2D optionsIcon;
	public Texture2D shopIcon;
	public Texture2D editIcon;
	public Texture2D infoIcon;
	/// <summary>
	/// Index 0 is the picture for the "all levels" filter button, and index k+1 is the picture for
	/// level k. So there is one playable level fewer than there are textures, and DrawRoom and
	/// GUISinglePlay add 1 when they index.
	/// </summary>
	public Texture2D[] levelTextures;
	
	public AudioSource musicAS;
	public AudioSource[] zombieAS;
	
	/// <summary>
	/// Switched off while the online menus are showing and switched back on when returning to the
	/// main menu, both through ToggleDisableObjects.
	/// </summary>
	public GameObject[] disableObjects;
	
	public Texture2D progressBar;
	public Texture2D progressBarBg;
	public Texture2D levelBg;
	
	/// <summary>
	/// Bools.
	/// </summary>
	/// 
	[HideInInspector]
	public MenuState menuState;
	
	private bool isNameEditModeOn;
	
	/// <summary>
	/// Each Prev field holds the state its toggle last showed. The GUI passes the Prev value into
	/// the toggle and acts only when the returned value differs, so one click changes audio and
	/// PlayerPrefs once.
	/// </summary>
	private bool isSoundOn = true;
	private bool isSoundOnPrev = true;
	private bool isMusicOn = true;
	private bool isMusicOnPrev = true;
	private bool isJoystickOn = true;
	private bool isJoystickOnPrev = true;
	
	[HideInInspector]
	public int experiencePoints;
	
	/// <summary>
	/// Kept in the range 0.1 to 3 by the options slider; it is written to PlayerPrefs only when
	/// Options is left.
	/// </summary>
	private float sensitivity = 1.0f;
	
	/// <summary>
	/// The selected index, 0 to 2, goes straight to QualitySettings.SetQualityLevel, so the order
	/// here decides which project quality level each label picks.
	/// </summary>
	private string[] graphicsSettings = new string[]{ "LOW", "MID", "HIGH" };
	private int graphicsSetting;	
	private int graphicsSettingPrev;
	
	private string playerName = "Player";
	private string playerNamePrev = string.Empty;
	
	/// <summary>
	/// Sizes.
	/// </summary>
	/// 
	private float screenWidth;
	private float screenHeight;

	/// <summary>
	/// gridHeight times 1.333, used as the width unit for level pictures so they keep roughly a 4:3
	/// shape next to heights measured in gridHeight.
	/// </summary>
	private float squareWidth;
	
	/// <summary>
	/// The screen is treated as a 40 by 20 grid: a column is 2.5% of the width and a row is 5% of
	/// the height, so 40 gridWidth span the whole screen.
	/// </summary>
	private float gridWidth;
	private float gridHeight;
	
	private int smallFontSize;		
	private int fontSize;
	private int largeFontSize;
	private int mxLargeFontSize;
	private int xLargeFontSize;
	private int xxLargeFontSize;
	
	private Rect levelSelectionTexture;
	private Rect levelSelectionButton;
	
	/// <summary>
	/// Each scroll area keeps two speeds. The last* speed is what was measured during the drag, and
	/// the current speed is what Update adds to the scroll offset each frame.
	/// </summary>
	private Vector2 roomScrollSpeed = Vector2.zero;
    private Vector2 lastRoomScrollSpeed = Vector2.zero;

    private Vector2 filterScrollSpeed = Vector2.zero;
    private Vector2 lastFilterScrollSpeed = Vector2.zero;
	
	private Vector2 buyScrollSpeed = Vector2.zero;
    private Vector2 lastBuyScrollSpeed = Vector2.zero;
	
	/// <summary>
	/// Seconds since the matching list was let go. It is used directly as the Lerp factor, so
	/// momentum falls linearly to zero within one second.
	/// </summary>
	private float roomLerpTimer = 0.0f;
	private float filterLerpTimer = 0.0f;
	private float buyLerpTimer = 0.0f;
	
	private float roomScrollHeight = 0.0f;
	
	/// <summary>
	/// Time.time of the last filtering pass, which lets FilterRooms rebuild its arrays at most once
	/// a second.
	/// </summary>
	private float lastFilterUpdate = 0.0f;

    private Vector2 roomScroll = Vector2.zero;
    private Vector2 filterScroll = Vector2.zero;
	private Vector2 buyScroll = Vector2.zero;

    /// <summary>
    /// How far the mouse or touch moved since the previous drag sample; ScrollSpeed turns it into a
    /// speed.
    /// </summary>
    private Vector3 deltaPosition = Vector2.zero;
    private Vector3 prevMousePosition = Vector2.zero;

    /// <summary>
    /// A value of -1 shows every level. A value k keeps only rooms whose "level" property is k, and
    /// matches the filter button drawn with levelTextures[k+1].
    /// </summary>
    private int filter = - 1;

    /// <summary>
    /// Holds the latest room list from Photon. It stays null until the first room list update
    /// arrives, and GUITeamPlay draws nothing before then.
    /// </summary>
    private RoomInfo[] rooms;
    /// <summary>
    /// Both arrays are rebuilt by FilterRooms. The first holds every room that passes the level
    /// filter. The second holds those whose wave is no higher than the player's XP level, and
    /// RANDOM JOIN picks from it.
    /// </summary>
    private RoomInfo[] filteredRooms;
    private RoomInfo[] filteredJoinableRooms;
	
	/// <summary>
	/// Records which list the current touch started on; OnTouchDown sets it and OnTouchUp clears
	/// it.
	/// </summary>
	private ScrollType scrollType;
	
	/// <summary>
	/// Holds one name per playable level for the "create" rows. After a room is created with a
	/// level's name, that entry is replaced with a new one.
	/// </summary>
	private string[] randomRoomNames;
	
	/// <summary>
	/// Started when an ad pauses the app and aborted when the app resumes.
	/// </summary>
	private Thread watchDogThread;

	/// <summary>
	/// Set before a deliberate disconnect so OnDisconnectedFromPhoton does not show the failure
	/// screen; cleared when CO-OP PLAY is chosen again.
	/// </summary>
	private bool isDisconnecting;
	
	/// <summary>
	/// True while an interstitial ad is up; OnApplicationPause then keeps the Photon connection
	/// instead of dropping it.
	/// </summary>
	private bool isAdShown;
	
	/// <summary>
	/// Joystick Setup.
	/// </summary>
	/// 
	private JoystickSetupState joystickSetupState;
	private Rect joystickDirectionsLabel;
	/// <summary>
	/// Joystick button pressed this frame, or -1 when none was.
	/// </summary>
	private int pressedButton;
	private string joystickSetupbuttonText = "Cancel";
	
	/// <summary>
	/// Everything OnGUI and Update read is prepared here, in order: sizes before any drawing, and
	/// stored settings before audio is started or paused.
	/// </summary>
	void Awake()
	{
		
		me = this;
		
		// Unity Setup.
		Time.timeScale = 1;
		
		// When returning from a game while still connected, the menu goes straight to the co-op
		// room list with the extra objects off; otherwise it opens on the main menu.
		if (!PhotonNetwork.connected) 
		{
			menuState = MenuState.Menu;
		}
		else
		{
			// Normal Starttup.
			
			PlayerPrefs.SetInt("IsSinglePlayer", 0);
			
			menuState = MenuState.MultiPlayLevelSelection;
			
			ToggleDisableObjects(false);
			
			
		}
		
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		
		// Set up screen sizes.
		screenWidth = Screen.width;
		screenHeight = Screen.height; 
		
		// Example on 1280x720: gridWidth is 32 and gridHeight is 36, so squareWidth is about 48.
		// fontSize is floor(39.6) = 39, which makes smallFontSize 19 and largeFontSize 46.
		gridWidth = screenWidth * 0.025f;
		gridHeight = screenHeight * 0.05f;
		
		squareWidth = gridHeight * 1.333f;
		
		fontSize = Mathf.FloorToInt(gridHeight * 1.1f);
		smallFontSize = Mathf.FloorToInt(fontSize * 0.5f);
		largeFontSize = Mathf.FloorToInt(fontSize * 1.2f);
		mxLargeFontSize = Mathf.FloorToInt(fontSize * 1.6f);
		xLargeFontSize = Mathf.FloorToInt(fontSize * 1.8f);
		xxLargeFontSize = Mathf.FloorToInt(fontSize * 2.4f);
		
		joystickDirectionsLabel = new Rect(gridWidth * 4.0f, gridHeight * 2.0f, gridWidth * 32.0f, gridHeight * 16.0f);
		
		
		// Load PlayerPrefs.
		if (!PlayerPrefs.HasKey("PlayerName")) PlayerPrefs.SetString("PlayerName", "Player " + Random.Range(0, 1000000)  ); 
		// The line above stores "Player " plus a random number below 1000000 only on first launch,
		// so the same name comes back on later launches. Both copies start equal, so nothing is
		// saved until the name is edited.
		playerName = PlayerPrefs.GetString("PlayerName");
		playerNamePrev = PlayerPrefs.GetString("PlayerName");
		
		if (!PlayerPrefs.HasKey("IsSoundOn")) PlayerPrefs.SetInt("IsSoundOn", 1); 
		// isSoundOn gets the opposite of the stored flag and isSoundOnPrev gets the stored flag
		// itself; the Options toggle and the audio checks below read the Prev field. With the
		// default of 1, isSoundOnPrev is true and the zombie sources keep playing.
		isSoundOn = PlayerPrefs.GetInt("IsSoundOn") == 1 ? false : true;
		isSoundOnPrev = !isSoundOn;
		
		if (!PlayerPrefs.HasKey("IsMusicOn")) PlayerPrefs.SetInt("IsMusicOn", 1); 
		// Same pattern as sound: isMusicOnPrev holds the stored flag, which defaults to 1, so
		// music starts playing.
		isMusicOn = PlayerPrefs.GetInt("IsMusicOn") == 1 ? false : true;
		isMusicOnPrev = !isMusicOn;
		
		if (!PlayerPrefs.HasKey("IsJoystickOn")) PlayerPrefs.SetInt("IsJoystickOn", 0); 
		// Joystick defaults to 0, so isJoystickOnPrev starts false and the JOYSTICK SETUP button
		// stays hidden until the toggle is turned on.
		isJoystickOn = PlayerPrefs.GetInt("IsJoystickOn") == 1 ? false : true;
		isJoystickOnPrev = !isJoystickOn;
		
		if (!PlayerPrefs.HasKey("Sensitivity")) PlayerPrefs.SetFloat("Sensitivity", Constants.DefaultSensitivitySetting); 
		sensitivity = PlayerPrefs.GetFloat("Sensitivity", Constants.DefaultSensitivitySetting);
		
		if (!PlayerPrefs.HasKey("GraphicsSetting")) PlayerPrefs.SetInt("GraphicsSetting", Constants.DefaultGraphicsSetting); 
		graphicsSetting = PlayerPrefs.GetInt("GraphicsSetting");
		graphicsSettingPrev = graphicsSetting;
		// Applies the saved quality level straight away instead of waiting for the Options screen.
		QualitySettings.SetQualityLevel(graphicsSetting);
		
		if (!PlayerPrefs.HasKey("ExperiencePoints")) PlayerPrefs.SetInt("ExperiencePoints", 1); 
		experiencePoints = PlayerPrefs.GetInt("ExperiencePoints");
		
		
		// Audio is started or paused from the Prev fields, because those hold the saved flags.
		if (!isMusicOnPrev)
		{
			musicAS.Pause();
		}
		else
		{
			musicAS.Play();
		}
		
		
		for (int i = 0; i < zombieAS.Length; i++)
		{
			if (!isSoundOnPrev)
			{
				zombieAS[i].volume = 0;
				zombieAS[i].Pause();
			}
		}
		
		
		
		// Setup random room names.
		
		randomRoomNames = new string[levelTextures.Length - 1];
		
		// Runs to levelTextures.Length - 1 because texture 0 is the filter image, not a level.
		for (int i = 0; i < levelTextures.Length - 1; i++)
		{
			randomRoomNames[i] = Utility.RandomRoomName();
		}
		
		
		// Load joystick keys.
		if (!PlayerPrefs.HasKey("JKeyEscape")) PlayerPrefs.SetInt("JKeyEscape", Constants.JKeyEscape);
		// Each binding keeps its default from Constants until a saved value exists, after which
		// the saved value replaces it; joystick setup later overwrites both copies.
		Constants.JKeyEscape = PlayerPrefs.GetInt("JKeyEscape");
		
		if (!PlayerPrefs.HasKey("JKeyFire")) PlayerPrefs.SetInt("JKeyFire", Constants.JKeyFire);
		Constants.JKeyFire = PlayerPrefs.GetInt("JKeyFire");
		
		if (!PlayerPrefs.HasKey("JKeyReload")) PlayerPrefs.SetInt("JKeyReload", Constants.JKeyReload);
		Constants.JKeyReload = PlayerPrefs.GetInt("JKeyReload");
		
		if (!PlayerPrefs.HasKey("JKeySwitch")) PlayerPrefs.SetInt("JKeySwitch", Constants.JKeySwitch);
		Constants.JKeySwitch = PlayerPrefs.GetInt("JKeySwitch");
		
		if (!PlayerPrefs.HasKey("JKeyRepair")) PlayerPrefs.SetInt("JKeyRepair", Constants.JKeyRepair);
		Constants.JKeyRepair = PlayerPrefs.GetInt("JKeyRepair");
		
		
		// External Calls.
		DoAdFunctions();
		
		NotificationManager.Init(skin);
		
		// Waits two seconds after the menu wakes before asking for a rating.
		StartCoroutine(RateAsync());
	}
	
	IEnumerator RateAsync()
	{
		yield return new WaitForSeconds(2.0f);
		
		Utility.RateApp();
	}
	
	private void DoAdFunctions()
	{
		Utility.AdcolonyConfigure();
		Utility.ShowAdmobBanner();
		
		// The interstitial is shown only if one has already loaded. isAdShown is set first, as in
		// AdMob_interstitialReceivedAdEvent, so the pause it causes keeps the Photon connection.
		if (Utility.IsAdmobInterstitialReady())
		{
			isAdShown = true;
			Utility.ShowAdmobInterstitial();
		}
	}
	
	void OnEnable()
	{
		// The video callback is assigned, replacing any earlier one. The interstitial handler is
		// added with += and removed in OnDisable, so the event stops reaching a disabled manager.
		AdColony.OnVideoFinished = OnAdColonyAdViewed;
		AdMob.interstitialReceivedAdEvent += AdMob_interstitialReceivedAdEvent;
	}
	
	void OnDisable()
	{
		AdMob.interstitialReceivedAdEvent -= AdMob_interstitialReceivedAdEvent;
	}
	
	/// <summary>
	/// Work happens in this order each frame: Escape per screen, scroll momentum, joystick binding
	/// steps, touch input. The last line copies buyScroll back from the shop manager.
	/// </summary>
	void Update()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (menuState)
            {
                case MenuState.Menu:
				
					Application.Quit();
				
                    break;

                // Leaving co-op disconnects from Photon and flags the disconnect as intended, so
                // the disconnect callback keeps the main menu instead of showing the failure
                // screen.
                case MenuState.MultiPlayLevelSelection:

                    PhotonNetwork.Disconnect();
					
					ToggleDisableObjects(true);

                    menuState = MenuState.Menu;

                    isDisconnecting = true;
				
                    break;
				
				case MenuState.SinglePlayLevelSelection:

                    menuState = MenuState.Menu;

                    break;
				
				case MenuState.CounterSelection:

					menuState = MenuState.Menu;
					
					break;
				
				// Escape saves sound, music and sensitivity the same way BACK does; the graphics
				// level was already saved when it was picked.
				case MenuState.Options:
				
					PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
					PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
					
					PlayerPrefs.SetFloat("Sensitivity", sensitivity);
					
					menuState = MenuState.Menu;
					
					break;
				
				case MenuState.Shop:
				
					// Escape on a purchase result clears it, as its OK does; otherwise it leaves the
					// screen, as its BACK does.
					if (menuShopManager.purchaseState == PurchaseState.Outcome)
					{
						menuShopManager.purchaseState = PurchaseState.None;
					}
					else
					{
						menuShopManager.ActivateShop(false);
					}
					
					break;
				
				case MenuState.Buy:
				
					if (menuShopManager.purchaseState == PurchaseState.Outcome)
					{
						menuShopManager.purchaseState = PurchaseState.None;
					}
					else
					{
						menuShopManager.ActivateShop(true);
					}
					
					break;
				
				// Cancels setup. Bindings already captured stay saved, and the next setup starts
				// again at FIRE.
				case MenuState.JoystickSetup:
				
					joystickSetupState = JoystickSetupState.Fire;
					menuState = MenuState.Options;
				
					break;
            }
        }

        if (menuState == MenuState.MultiPlayLevelSelection)
        {
            // When a list is not being dragged, its speed eases from the release speed to zero
            // over one second; at 0.5 s it is half the release speed. While a list is being
            // dragged, its speed is the latest measured drag speed.
            if (scrollType != ScrollType.Filters)
            {
                filterLerpTimer += Time.deltaTime;
                filterScrollSpeed = Vector2.Lerp(lastFilterScrollSpeed, Vector2.zero, filterLerpTimer);
            }
            else
            {
                filterScrollSpeed = lastFilterScrollSpeed;
            }
			
			
            if (scrollType != ScrollType.Rooms)
            {
                roomLerpTimer += Time.deltaTime;
                roomScrollSpeed = Vector2.Lerp(lastRoomScrollSpeed, Vector2.zero, roomLerpTimer);
            }
            else
            {
                roomScrollSpeed = lastRoomScrollSpeed;
            }



            // The current speed is added to the scroll offset every frame until the speed reaches
            // zero.
            if (filterScrollSpeed.sqrMagnitude > 0.0f)
            {
                filterScroll += filterScrollSpeed;
            }
			
            if (roomScrollSpeed.sqrMagnitude > 0.0f)
            {
                roomScroll += roomScrollSpeed;
            }
        }
		
		
		if(menuState == MenuState.Buy)
		{
			if (scrollType != ScrollType.Buy)
            {
                buyLerpTimer += Time.deltaTime;
                buyScrollSpeed = Vector2.Lerp(lastBuyScrollSpeed, Vector2.zero, buyLerpTimer);
            }
            else
            {
                buyScrollSpeed = lastBuyScrollSpeed;
            }
			
			if (buyScrollSpeed.sqrMagnitude > 0.0f)
            {
                buyScroll += buyScrollSpeed;
				
				// Passed on to the shop manager, which draws the buy list with this offset.
				menuShopManager.buyScroll = buyScroll;
            }
		}
		
		
		// Joystick Setup.
		if (menuState == MenuState.JoystickSetup)
		{
			
			// Each binding step waits until a button reads as pressed, stores it in Constants and
			// PlayerPrefs, and moves on to the next step. No check stops the same button being
			// bound to several actions.
			pressedButton = GetPressedButton();
			
			
			switch (joystickSetupState)
			{
				case JoystickSetupState.Fire:
				
					if (pressedButton != -1)
					{
						Constants.JKeyFire = pressedButton;
						PlayerPrefs.SetInt("JKeyFire", Constants.JKeyFire);
						joystickSetupState = JoystickSetupState.Reload;
					}
				
					break;
				
				case JoystickSetupState.Reload:
				
					if (pressedButton != -1)
					{
						Constants.JKeyReload = pressedButton;
						PlayerPrefs.SetInt("JKeyReload", Constants.JKeyReload);
						joystickSetupState = JoystickSetupState.Switch;
					}
				
					break;
				
				case JoystickSetupState.Switch:
				
					if (pressedButton != -1)
					{
						Constants.JKeySwitch = pressedButton;
						PlayerPrefs.SetInt("JKeySwitch", Constants.JKeySwitch);
						joystickSetupState = JoystickSetupState.Repair;
					}
					
					break;
				
				case JoystickSetupState.Repair:
				
					if (pressedButton != -1)
					{
						Constants.JKeyRepair = pressedButton;
						PlayerPrefs.SetInt("JKeyRepair", Constants.JKeyRepair);
						joystickSetupState = JoystickSetupState.Escape;
					}
					
					break;
				
				case JoystickSetupState.Escape:
				
					if (pressedButton != -1)
					{
						Constants.JKeyEscape = pressedButton;
						PlayerPrefs.SetInt("JKeyEscape", Constants.JKeyEscape);
						joystickSetupState = JoystickSetupState.Complete;
					}
					
					break;
				
				case JoystickSetupState.Complete:
					break;
			}
		}
		
		
	    // Mouse button 0 stands in for touch. Down, hold and up can all fire in the same frame,
	    // and they run in that order.
	    if (Input.GetMouseButtonDown(0))
        {
            OnTouchDown();
        }
		
        if (Input.GetMouseButton(0))
        {
            OnTouch();
        }

        if (Input.GetMouseButtonUp(0))
        {
            OnTouchUp();
        }
		
		
		// Reads the shop manager's offset back each frame, so changes the shop makes to the buy
		// scroll carry into the next frame's momentum.
		buyScroll = menuShopManager.buyScroll;
	}
	
	
    /// <summary>
    /// Unity calls this several times per frame, once for each GUI event. Each screen therefore
    /// rebuilds its controls the same way on every call, and resets the shared skin font sizes and
    /// alignments it needs, because other screens overwrite them.
    /// </summary>
    void OnGUI()
	{
		GUI.skin = skin; 
		
		// customStyles[2] is the style for the empty buttons laid over level pictures; its size
		// and alignment are set here on every pass.
		skin.customStyles[2].fontSize = largeFontSize;
		skin.customStyles[2].alignment = TextAnchor.MiddleCenter;
		
		switch (menuState)
		{
			case MenuState.Menu:
				
				GUIMainMenu();
				
				break;
			
			case MenuState.Options:
				
				GUIOptions();
				
				break;
			
			case MenuState.ConnectingToLobby:
				
				GUIConnectingToLobby();

				break;
			
			case MenuState.SinglePlayLevelSelection:

                GUISinglePlay();

                break;
			
			case MenuState.MultiPlayLevelSelection:

                GUITeamPlay();
				
				break;
			
			case MenuState.CounterSelection:

                GUICounter();

                break;
				
			case MenuState.Connecting:

                GUIConnecting();

                break;
			
			case MenuState.ConnectionFail:

                GUIConnectionFail();

                break;
			
			case MenuState.JoinFail:

                GUIJoinFail();

                break;
				
			case MenuState.Buy:
				
				menuShopManager.DrawBuyGUI();
				
				break;
			
			case MenuState.JoystickSetup:
				
				GUIJoystickSetup();
				
				break;
		}
		
	}
	
	private void GUIMainMenu()
	{
		GUI.skin.button.fontSize = largeFontSize;
		
		if (GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 4.0f, gridHeight * 2.0f), optionsIcon)) 
		{
			menuState = MenuState.Options;
		}
		
		if (GUI.Button(new Rect(gridWidth * 7.0f, gridHeight * 1.0f, gridWidth * 4.0f, gridHeight * 2.0f), shopIcon)) 
		{
			// Hides the banner ad before opening the shop.
			Utility.HideAdmobBanner();
			
			// Turn on Shop.
			menuShopManager.ActivateShop(true);
		}
		
		if (GUI.Button(new Rect(gridWidth * 12.0f, gridHeight * 1.0f, gridWidth * 4.0f, gridHeight * 2.0f), infoIcon)) 
		{
			Application.OpenURL("market://search?q=pub:Mivalix");
		}
		
		GUI.skin.button.fontSize = mxLargeFontSize;
		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		
		if (GUI.Button(new Rect(gridWidth * 27.0f, gridHeight * 11.0f, gridWidth * 11.0f, gridHeight * 2.0f), "SINGLE PLAY")) 
		{
			PlayerPrefs.SetInt("IsSinglePlayer", 1);
			menuState = MenuState.SinglePlayLevelSelection; 
		}
		
		if (GUI.Button(new Rect(gridWidth * 27.0f, gridHeight * 13.5f, gridWidth * 11.0f, gridHeight * 2.0f), "CO-OP PLAY"))
		{
			PlayerPrefs.SetInt("IsSinglePlayer", 0);
			
            // Switches to the lobby-connecting screen and sets the lobby whose room list will
            // arrive. A new connection is started only when there is none.
            menuState = MenuState.ConnectingToLobby;

            isDisconnecting = false;

			PhotonNetwork.lobby = new TypedLobby("TeamPlay", LobbyType.Default);

			if (!PhotonNetwork.connected) PhotonNetwork.ConnectUsingSettings("v4.2");

            ToggleDisableObjects(false);
        }
		
		if (GUI.Button(new Rect(gridWidth * 27.0f, gridHeight * 16.0f, gridWidth * 11.0f, gridHeight * 2.0f), "OTHER MODES"))
		{
			menuState = MenuState.CounterSelection; 
		}
		
		GUI.skin.button.fontSize = largeFontSize;
		GUI.skin.label.fontSize = xLargeFontSize;
		GUI.skin.textField.fontSize = xLargeFontSize;
		GUI.skin.button.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
		if (GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 16.0f, gridWidth * 4.0f, gridHeight * 2.0f), editIcon)) 
		{
			isNameEditModeOn = !isNameEditModeOn;
			
			if (isNameEditModeOn) GUI.FocusControl("PlayerName");
		}
		
		// Names the next control, the text field, so the FocusControl call above can select it.
		// The name is set on every pass so it stays registered.
		GUI.SetNextControlName("PlayerName");
		
		if (isNameEditModeOn) 
		{
			// The field is filled from playerNamePrev and its result compared with it, so only a
			// real edit saves, and every changed keystroke writes PlayerPrefs. Releasing Return
			// leaves edit mode.
			playerName = GUI.TextField(new Rect(gridWidth * 7.0f, gridHeight * 16.0f, gridWidth * 14.0f, gridHeight * 2.0f), playerNamePrev);
			
			if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return) 
			{
				isNameEditModeOn = false;
			}
			
			if (playerName != playerNamePrev)
			{
				PlayerPrefs.SetString("PlayerName", playerName);
				playerNamePrev = playerName;
			}
			
		}
		else GUI.Label(new Rect(gridWidth * 7.0f, gridHeight * 16.0f, gridWidth * 14.0f, gridHeight * 2.0f), playerName);

	}
	
	private void GUIOptions()
	{
		GUI.skin.button.fontSize = largeFontSize;
		
		if (GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 5.0f, gridHeight * 2.0f), "BACK"))
		{
			PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
			PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
			
			PlayerPrefs.SetFloat("Sensitivity", sensitivity);
			
			menuState = MenuState.Menu;
		}
		
		GUI.skin.label.fontSize = xxLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleRight;
		
		GUI.Label(new Rect(gridWidth * 4.0f, gridHeight * 7.0f, gridWidth * 14.0f, gridHeight * 2.0f), "SOUND");
		// The toggle is given the Prev value and its result compared with it. A click therefore
		// flips the state once, changes the zombie audio and saves the flag right away.
		isSoundOn = GUI.Toggle(new Rect(gridWidth * 21.0f, gridHeight * 7.0f, gridWidth * 2.0f, gridWidth * 2.0f), isSoundOnPrev, string.Empty);
		
		if (isSoundOn != isSoundOnPrev)
		{
			for (int i = 0; i < zombieAS.Length; i++)
			{
				if (!isSoundOn)
				{
					zombieAS[i].volume = 0;
					zombieAS[i].Pause();
				}
				else
				{
					zombieAS[i].volume = 1;
					zombieAS[i].Play();
				}
			}
			
			isSoundOnPrev = isSoundOn;
			PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
		}
		
		
		GUI.Label(new Rect(gridWidth * 4.0f, gridHeight *  9.0f, gridWidth * 14.0f, gridHeight * 2.0f), "MUSIC");
		// Same pattern for music: a click pauses or plays the music source and saves the flag
		// right away.
		isMusicOn = GUI.Toggle(new Rect(gridWidth * 21.0f, gridHeight *  9.0f, gridWidth * 2.0f, gridWidth * 2.0f), isMusicOnPrev, string.Empty);
		if (isMusicOn != isMusicOnPrev)
		{
			if (!isMusicOn)
			{
				musicAS.Pause();
			}
			else
			{
				musicAS.Play();
			}
			
			isMusicOnPrev = isMusicOn;
			PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
		}
		
		
		GUI.Label(new Rect(gridWidth * 4.0f, gridHeight * 11.0f, gridWidth * 14.0f, gridHeight * 2.0f), "JOYSTICK");
		isJoystickOn = GUI.Toggle(new Rect(gridWidth * 21.0f, gridHeight * 11.0f, gridWidth * 2.0f, gridWidth * 2.0f), isJoystickOnPrev, string.Empty);
		if (isJoystickOn != isJoystickOnPrev)
		{
			isJoystickOnPrev = isJoystickOn;
			PlayerPrefs.SetInt("IsJoystickOn", isJoystickOn ? 1 : 0);
		}
		
		if (isJoystickOn)
		{
			if (GUI.Button(new Rect(gridWidth * 24.0f, gridHeight * 11.0f, gridWidth * 8.0f, gridWidth * 2.0f), "JOYSTICK SETUP"))
			{
				menuState = MenuState.JoystickSetup;
			}	
		}
		
		
		GUI.Label(new Rect(gridWidth * 4.0f, gridHeight * 13.0f, gridWidth * 14.0f, gridHeight * 2.0f), "SENSITIVITY");
		// The slider value is kept in the field and saved only on BACK or Escape.
		sensitivity = GUI.HorizontalSlider(new Rect(gridWidth * 21.0f, gridHeight * 13.5f, gridWidth * 12.0f, gridHeight * 1.0f), sensitivity, 0.1f, 3.0f);
		
		
		GUI.Label(new Rect(gridWidth * 4.0f, gridHeight * 15.0f, gridWidth * 14.0f, gridHeight * 2.0f), "GRAPHICS");
		// A new selection is saved and applied at once; Prev then matches it, so later passes
		// change nothing.
		graphicsSetting = GUI.SelectionGrid(new Rect(gridWidth * 21.0f, gridHeight * 15.0f, gridWidth * 12.0f, gridHeight * 2.0f), graphicsSettingPrev, graphicsSettings, 3);
		if (graphicsSetting != graphicsSettingPrev)
		{
			PlayerPrefs.SetInt("GraphicsSetting", graphicsSetting);
			
			QualitySettings.SetQualityLevel(graphicsSetting);
			graphicsSettingPrev = graphicsSetting;
		}
		
	}
	
	/// <summary>
	/// Draws the levels as a grid of 2 rows by 3 columns. The tile at row i, column j loads level j
	/// + i*3 and shows levelTextures[j + i*3 + 1]; for example, row 1, column 2 is level 5 with
	/// texture 6. With ads removed, the grid moves down two rows.
	/// </summary>
	private void GUISinglePlay()
	{
		GUI.skin.button.fontSize = xLargeFontSize;
		
		for (int i=0; i<2; i++)
		{
			for (int j=0; j<3; j++)
			{
				levelSelectionTexture = new Rect(gridWidth * j * 12.0f + gridWidth * 3.0f, gridHeight * i * 6.5f + gridHeight * (4.0f + (menuShopManager.removeAds ? 2 : 0)), squareWidth * 6.0f, gridHeight * 6.0f);
				levelSelectionButton = levelSelectionTexture;
				
				GUI.DrawTexture(levelSelectionTexture, levelTextures[j + i * 3 + 1]);
				
				if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2])) 
				{
					// Stores the chosen level under LevelToBeLoaded before loading the "loading"
					// scene; the co-op paths set the same key.
					PlayerPrefs.SetInt("LevelToBeLoaded", j + i * 3);
					Application.LoadLevel("loading");
				}
			}
		}
		
		
		GUI.skin.button.fontSize = largeFontSize;
		
		if (GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 5.0f, gridHeight * 2.0f), "BACK")) 
		{
			menuState = MenuState.Menu;
		}
	}
	
	/// <summary>
	/// Draws the co-op lobby only when inside a lobby and after a room list has arrived. The room
	/// rows scroll on the left (existing rooms, then create rows), the level filter column scrolls
	/// on the right, and the header holds the column titles, name, XP bar and level.
	/// </summary>
	private void GUITeamPlay() 
	{
		if (PhotonNetwork.insideLobby && rooms != null)
		{
			GUI.skin.label.fontSize = fontSize;
			
			// Filter rooms.
			FilterRooms();
			
			// Calculate per room rect.
			roomScrollHeight = gridHeight * Mathf.Max((3 * filteredRooms.Length + (filter != - 1 ? 3.5f : 18.5f)), (12 + (menuShopManager.removeAds ? 2 : 0)));

			roomScroll = GUI.BeginScrollView(new Rect(0.0f, 4.5f * gridHeight, gridWidth * 30.0f, gridHeight * 12.0f),  roomScroll, new Rect (0.0f, 4.5f * gridHeight, gridWidth * 29.0f, roomScrollHeight), GUIStyle.none, GUIStyle.none);

			// row keeps counting past the existing rooms, so the create rows continue directly
			// below them.
			int row = 0;
			
			// Draw user made rooms.
			for (row = 0; row < filteredRooms.Length; ++row) 
			{
				// Draw only visible rooms.
				if (row * gridHeight * 3.0f + gridHeight * 5.125f > roomScroll.y)
				{
					// A row's top sits at row*3 + 5.125 grid rows, and the row is drawn only when
					// that top is below the scroll offset and within 16.5 rows of it (18.5 with
					// ads removed). Example: with roomScroll.y 0, rows 0 to 3 (tops at 5.125 to
					// 14.125) are drawn and row 4 (17.125) is skipped.
					if (row * gridHeight * 3.0f + gridHeight * 5.125f < roomScroll.y + gridHeight * (16.5f + (menuShopManager.removeAds ? 2 : 0)))
					{
						// Existing rooms are drawn with isJoin true, using the level and wave read
						// from their lobby properties.
						DrawRoom(row, filteredRooms[row].name, (int)filteredRooms[row].customProperties["level"], (int)filteredRooms[row].customProperties["wave"], filteredRooms[row].playerCount, true);
					}
				}
			}

			// Draw rooms for lobby map selection.
			if (filter == -1)
			{
				for (int i=0; i<levelTextures.Length - 1; i++) 
				{
					// Draw only visible rooms.
					if (row * gridHeight * 3.0f + gridHeight * 5.125f > roomScroll.y)
					{
						if (row * gridHeight * 3.0f + gridHeight * 5.125f < roomScroll.y + gridHeight * (16.5f + (menuShopManager.removeAds ? 2 : 0)))
						{
							// Create rows show wave 1 and 0 players and use isJoin false, so Join
							// on one creates a room named randomRoomNames[i] on level i.
							DrawRoom(row, randomRoomNames[i], i, 1, 0, false);
						}
					}

					row++;
				}
			}
			else
			{
				// Draw only visible rooms.
				if (row * gridHeight * 3.0f + gridHeight * 5.125f > roomScroll.y)
				{
					if (row * gridHeight * 3.0f + gridHeight * 5.125f < roomScroll.y + gridHeight * (16.5f + (menuShopManager.removeAds ? 2 : 0)))
					{
						DrawRoom(row, randomRoomNames[filter], filter, 1, 0, false);
						row++;
					}
				}
			}
			
			
			GUI.EndScrollView();
			
			// The filter column lists every texture, so its first button is the "all levels"
			// filter.
			filterScroll = GUI.BeginScrollView(new Rect(gridWidth * 31.0f, 4.5f * gridHeight, gridWidth * 8.0f, gridHeight * (12.0f + (menuShopManager.removeAds ? 2 : 0))),  filterScroll, new Rect(gridWidth * 31.0f, 4.5f * gridHeight, gridWidth * 7.0f, gridHeight * 28.0f), GUIStyle.none, GUIStyle.none);
			
			GUI.skin.button.fontSize = largeFontSize;
			
			GUI.Box(new Rect(gridWidth * 31.0f, gridHeight * 4.75f, gridWidth * 8.0f, gridHeight * 28.0f), string.Empty, skin.customStyles[1]);
			
			for (int i=0; i<levelTextures.Length; i++) 
			{
				levelSelectionTexture = new Rect(gridWidth * 32.0f, gridHeight * i * 4.0f + gridHeight * 5.0f, squareWidth * 3.4f, gridHeight * 3.4f);
				levelSelectionButton = levelSelectionTexture;
				
				GUI.DrawTexture(levelSelectionTexture, levelTextures[i]);
				
				if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2])) 
				{
					// Button i sets filter to i - 1: the first picture sets -1 (all levels), and
					// picture k+1 sets level k. The room list then scrolls back to the top.
					filter = i - 1;
					roomScroll = Vector2.zero;
				}
			}
			
			GUI.EndScrollView();
			
			// Drawn after both scroll views, so in IMGUI draw order it covers any rows scrolled up
			// under the header.
			GUI.Box(new Rect(0, 0, screenWidth, gridHeight * 5.0f), string.Empty, skin.customStyles[0]);
			
			GUI.Label(new Rect(gridWidth *  7.0f, gridHeight * 3.5f, gridWidth *  8.0f, gridHeight * 1.5f), "Room Name");
			
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			
			GUI.Label(new Rect(gridWidth * 14.0f, gridHeight * 3.5f, gridWidth *  4.0f, gridHeight * 1.5f), "Wave");
			GUI.Label(new Rect(gridWidth * 18.0f, gridHeight * 3.5f, gridWidth *  4.0f, gridHeight * 1.5f), "Players");
			GUI.Label(new Rect(gridWidth * 30.0f, gridHeight * 3.5f, gridWidth * 10.0f, gridHeight * 1.5f), "Filter By");
			
			GUI.skin.label.alignment = TextAnchor.MiddleRight;
			
			GUI.Label(new Rect(gridWidth * 25.0f, gridHeight * 0.1f, gridWidth * 10.0f, gridHeight * 2.0f), playerName);
			
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			
			GUI.DrawTexture(new Rect(gridWidth * 25.0f, gridHeight * 2.0f, gridWidth * 12.0f, gridHeight * 1.0f), progressBarBg);
			// The bar's width is the full 12 columns multiplied by the ratio returned from
			// Utility.CurrentXPLevelUpRatio.
			GUI.DrawTexture(new Rect(gridWidth * 25.0f, gridHeight * 2.0f, gridWidth * 12.0f * Utility.CurrentXPLevelUpRatio(experiencePoints), gridHeight * 1.0f), progressBar);
			
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			
			GUI.Label(new Rect(gridWidth * 25.0f, gridHeight * 2.1f, gridWidth * 12.0f, gridHeight * 1.0f), "Level XP");
			
			GUI.DrawTexture(new Rect(gridWidth * 35.5f, gridHeight * 0.3f, gridHeight * 2.8f, gridHeight * 2.8f), levelBg);
			
			GUI.skin.label.fontSize = xLargeFontSize;
			GUI.Label(new Rect(gridWidth * 35.5f, gridHeight * 0.3f, gridHeight * 2.8f, gridHeight * 2.8f), Utility.XPToLevel(experiencePoints).ToString());
			GUI.skin.label.fontSize = fontSize;
			
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			

			if (GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 5.0f, gridHeight * 2.0f), "BACK")) 
			{
				PhotonNetwork.Disconnect();
				ToggleDisableObjects(true);

				menuState = MenuState.Menu;

                isDisconnecting = true;
			}
			
			if (GUI.Button(new Rect(gridWidth * 8.0f, gridHeight * 1.0f, gridWidth * 8.0f, gridHeight * 2.0f), "RANDOM JOIN")) 
			{
				// Joins a random room from the joinable list if there is one. Otherwise it creates
				// a room on a random level with wave 1, a cap of 4 players, and level and wave
				// listed in the lobby.
				menuState = MenuState.Connecting;
				
				// Joinable rooms.
				if (filteredJoinableRooms.Length > 0)
				{
					RoomInfo room = filteredJoinableRooms[Random.Range(0, filteredJoinableRooms.Length)];
					PlayerPrefs.SetInt("LevelToBeLoaded", (int)room.customProperties["level"]);
					PhotonNetwork.JoinRoom(room.name);
				}
				
				// No joinable rooms.
				else
				{
					Hashtable properties = new Hashtable();
					properties.Add("full", 0);
					properties.Add("wave", 1);
					
					// Select a random level.
					int lvlToBeLoaded = Random.Range(0, levelTextures.Length - 1);
						
					// Random.Range with int arguments excludes the upper bound, so the level runs
					// from 0 to levelTextures.Length - 2 and never points at the filter image.
					properties.Add("level", lvlToBeLoaded);
					PlayerPrefs.SetInt("LevelToBeLoaded", lvlToBeLoaded);
					
					RoomOptions roomOptions = new RoomOptions();
					
					roomOptions.customRoomProperties = properties;
					
					PhotonNetwork.CreateRoom(Utility.RandomRoomName(), true, true, 4, properties, new string[]{ "level", "wave" });
				}

			}
		}
	}
	
	/// <summary>
	/// Shows the coming-soon picture centred over a full-screen box, with a BACK button.
	/// </summary>
	private void GUICounter()
	{
		GUI.skin.label.fontSize = xxLargeFontSize;
		
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.customStyles[1]);
		
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		// Coming Soon Gui.
		GUI.DrawTexture(new Rect((Screen.width - gridHeight * 20.0f) / 2, gridHeight * 0.5f, gridHeight * 20.0f, gridHeight * 17), comingSoon);
		
		// Back.
		if (GUI.Button(new Rect(gridWidth * 2.0f, gridHeight * 1.0f, gridWidth * 5.0f, gridHeight * 2.0f), "BACK")) 
		{
			menuState = MenuState.Menu;
		}
	}
	
	/// <summary>
	/// Shows progress until Photon reports the lobby as joined, then shows the lobby, room and
	/// in-game player counts with a continue button that opens the room list.
	/// </summary>
	private void GUIConnectingToLobby()
	{
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		
		// Draw the window.
        GUI.skin.label.fontSize = xxLargeFontSize;
		
        GUI.Box(new Rect(gridWidth * 7.0f, gridHeight * 1.0f, gridWidth * 26.0f, gridHeight * 16.0f), string.Empty);
		
		
		if (!PhotonNetwork.insideLobby)
		{
			GUI.Label(new Rect(gridWidth * 10.0f, gridHeight * 2.0f, gridWidth * 20.0f, gridHeight * 8.0f), "connecting to master server...");
		}
		else
		{
			GUI.Label(new Rect(gridWidth * 10.0f, gridHeight * 2.0f, gridWidth * 20.0f, gridHeight * 8.0f), "connected");
			
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			
			if (GUI.Button(new Rect(gridWidth * 17.0f, gridHeight * 14.5f, gridWidth * 6.0f, gridHeight * 2.0f), "continue")) 
			{
				menuState = MenuState.MultiPlayLevelSelection;
			}
			
			                
			GUI.skin.label.fontSize = largeFontSize;
			GUI.Label(new Rect(gridWidth * 15.0f, gridHeight * 4.5f, gridWidth * 10.0f, gridHeight * 2.0f), "PLAYERS IN LOBBY");
			GUI.Label(new Rect(gridWidth * 15.0f, gridHeight * 7.5f, gridWidth * 10.0f, gridHeight * 2.0f), "NUMBER OF ROOMS");
			GUI.Label(new Rect(gridWidth * 15.0f, gridHeight * 10.5f, gridWidth * 10.0f, gridHeight * 2.0f), "PLAYERS IN GAME");
			
			GUI.skin.label.fontSize = xLargeFontSize;
			
			GUI.Box(new Rect(gridWidth * 15.0f, gridHeight * 6.0f, gridWidth * 10.0f, gridHeight * 1.5f), string.Empty, skin.customStyles[1]);
			GUI.Box(new Rect(gridWidth * 15.0f, gridHeight * 9.0f, gridWidth * 10.0f, gridHeight * 1.5f), string.Empty, skin.customStyles[1]);
			GUI.Box(new Rect(gridWidth * 15.0f, gridHeight * 12.0f, gridWidth * 10.0f, gridHeight * 1.5f), string.Empty, skin.customStyles[1]);
			
			GUI.Label(new Rect(gridWidth * 15.0f, gridHeight * 6.0f, gridWidth * 10.0f, gridHeight * 1.5f), PhotonNetwork.countOfPlayersOnMaster.ToString());
			GUI.Label(new Rect(gridWidth * 15.0f, gridHeight * 9.0f, gridWidth * 10.0f, gridHeight * 1.5f), PhotonNetwork.countOfRooms.ToString());
			GUI.Label(new Rect(gridWidth * 15.0f, gridHeight * 12.0f, gridWidth * 10.0f, gridHeight * 1.5f), PhotonNetwork.countOfPlayersInRooms.ToString());
		}
	}
	
	/// <summary>
	/// GO BACK turns the objects hidden for online play back on and returns to the main menu.
	/// </summary>
	private void GUIConnectionFail()
	{
		GUI.skin.label.fontSize = xxLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		GUI.Box(new Rect(gridWidth * 2.0f, gridHeight * 2.0f, gridWidth * 36.0f, gridHeight * 16.0f), string.Empty);
		GUI.Label(new Rect(gridWidth * 5.0f, gridHeight * 4.0f, gridWidth * 30.0f, gridHeight * 8.0f), "CONNECTION FAILED. PLEASE CHECK YOUR INTERNET CONNECTION AND TRY AGAIN.");

		if (GUI.Button(new Rect(gridWidth * 17.0f, gridHeight * 15.0f, gridWidth * 6.0f, gridHeight * 2.0f), "GO BACK")) 
		{
			ToggleDisableObjects(true);

			menuState = MenuState.Menu;
		}
	}
	
	private void GUIJoinFail()
	{
		GUI.skin.label.fontSize = xxLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		GUI.Box(new Rect(gridWidth * 2.0f, gridHeight * 2.0f, gridWidth * 36.0f, gridHeight * 16.0f), string.Empty);
		GUI.Label(new Rect(gridWidth * 5.0f, gridHeight * 4.0f, gridWidth * 30.0f, gridHeight * 8.0f), "ROOM IS FULL OR CLOSED. PLEASE TRY ANOTHER ROOM.");

		if (GUI.Button(new Rect(gridWidth * 17.0f, gridHeight * 15.0f, gridWidth * 6.0f, gridHeight * 2.0f), "OK")) 
		{
            menuState = MenuState.MultiPlayLevelSelection;
		}
	}
	
	/// <summary>
	/// Shown while a join or create request is pending. The Photon callbacks below move on from
	/// here: OnJoinedRoom loads the scene, and the failure callbacks switch to JoinFail or
	/// ConnectionFail.
	/// </summary>
	private void GUIConnecting()
	{
		GUI.skin.label.fontSize = xxLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		GUI.Box(new Rect(gridWidth * 2.0f, gridHeight * 2.0f, gridWidth * 36.0f, gridHeight * 16.0f), string.Empty);
		GUI.Label(new Rect(gridWidth * 2.0f, gridHeight * 2.0f, gridWidth * 36.0f, gridHeight * 16.0f), "CONNECTING...");
	}
	
	/// <summary>
	/// Shows the prompt for the step Update is waiting on. The button reads Cancel until COMPLETE
	/// and OK after it; either way it returns to Options and resets the chain to FIRE.
	/// </summary>
	private void GUIJoystickSetup()
	{
		GUI.skin.label.fontSize = xLargeFontSize;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		switch (joystickSetupState)
		{
			case JoystickSetupState.Fire:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nFIRE");
				joystickSetupbuttonText = "Cancel";
				break;
			
			case JoystickSetupState.Reload:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nRELOAD");
				joystickSetupbuttonText = "Cancel";
				break;
			
			case JoystickSetupState.Switch:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nSWITCH WEAPONS");
				joystickSetupbuttonText = "Cancel";
				break;
			
			case JoystickSetupState.Repair:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nREPAIR");
				joystickSetupbuttonText = "Cancel";
				break;
			
			case JoystickSetupState.Escape:
				GUI.Label(joystickDirectionsLabel, "Press a button for\n\nESCAPE");
				joystickSetupbuttonText = "Cancel";
				break;
			
			case JoystickSetupState.Complete:
				GUI.Label(joystickDirectionsLabel, "Joystick setup has been completed.\nPress OK to go back.");
				joystickSetupbuttonText = "OK";
				break;
		}
		
		if (GUI.Button(new Rect(gridWidth * 16.0f, gridHeight * 16.0f, gridWidth * 8.0f, gridHeight * 2.0f), joystickSetupbuttonText))
		{
			joystickSetupState = JoystickSetupState.Fire;
			menuState = MenuState.Options;
		}
	}
	
	private int GetPressedButton()
	{
		// Polls joystick buttons 0 to 19 and returns the lowest one pressed this frame, or -1 for
		// none. GetKeyDown is true for a single frame, so one press assigns only one binding.
		for (int i = 0; i < 20; i++)
		{
			if (Input.GetKeyDown(KeyCode.JoystickButton0 + i)) return i; 
		}
		
		
		return -1;
	}
	
	/// <summary>
	/// Draws one room row at slot i inside the room scroll view, with its top at i*3 + 5.125 grid
	/// rows. Join either joins the named room or, for a create row, creates a room with that level
	/// and wave and then gives the level a new random name. In both cases LevelToBeLoaded is set to
	/// the level.
	/// </summary>
	private void DrawRoom(int i, string roomName, int level, int wave, int playerCount, bool isJoin)
	{
		
		// Draw main box.
		GUI.Box(new Rect(gridWidth, i * gridHeight * 3.0f + gridHeight * 5.125f, gridWidth * 30.0f, gridHeight * 2.75f), string.Empty, skin.customStyles[1]);
		
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.skin.label.fontSize = fontSize;
		
		// Texture.
		GUI.DrawTexture(new Rect(gridWidth * 2.0f, i * gridHeight * 3.0f + gridHeight * 5.25f, squareWidth * 2.5f, gridHeight * 2.5f), levelTextures[level + 1]);
		
		
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontSize = largeFontSize;
		
		// Room name.
		GUI.Label(new Rect(gridWidth *  7.0f, i * gridHeight * 3.0f + gridHeight * 5.25f, gridWidth *  8.0f, gridHeight * 2.5f), roomName);
		
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;

		// Wave.
		GUI.Label(new Rect(gridWidth * 14.0f, i * gridHeight * 3.0f + gridHeight * 5.25f, gridWidth *  4.0f, gridHeight * 2.5f), wave.ToString());

		// Players.
		GUI.Label(new Rect(gridWidth * 18.0f, i * gridHeight * 3.0f + gridHeight * 5.25f, gridWidth *  4.0f, gridHeight * 2.5f), playerCount + "/4");
		
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		
		// When a room's wave is above the player's XP level, the button reads Low XP and cannot be
		// pressed.
		if (wave > Utility.XPToLevel(experiencePoints))
		{
			// GUI.enabled false draws the button greyed out and ignores clicks; it is set back
			// right after so the controls that follow work.
			GUI.enabled = false;
			
			GUI.Button(new Rect(gridWidth * 23.0f, i * gridHeight * 3.0f + gridHeight * 5.5f, gridWidth * 5.0f, gridHeight * 2.0f), "Low XP");
			
			GUI.enabled = true;
			
		}
		else if (GUI.Button(new Rect(gridWidth * 23.0f, i * gridHeight * 3.0f + gridHeight * 5.5f, gridWidth * 5.0f, gridHeight * 2.0f), "Join"))
		{
			menuState = MenuState.Connecting; 

			if (!isJoin)
			{
				Hashtable properties = new Hashtable();
				properties.Add("full", 0);
				properties.Add("wave", wave);
				
				properties.Add("level", level);
				
				
				RoomOptions roomOptions = new RoomOptions();
				
				
				// cleanupCacheOnLeave false keeps a leaving player's cached events in the room.
				roomOptions.cleanupCacheOnLeave = false;
				roomOptions.customRoomProperties = properties;
				roomOptions.maxPlayers = 4;
				roomOptions.isOpen = true;
				roomOptions.isVisible = true;
				roomOptions.customRoomPropertiesForLobby = new string[] { "level", "wave" };
				
				PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
				
				// Indexing by level works because randomRoomNames has one entry per playable
				// level.
				randomRoomNames[level] = Utility.RandomRoomName();
				
			}
			else
			{
				PhotonNetwork.JoinRoom(roomName);  
			}

            PlayerPrefs.SetInt("LevelToBeLoaded", level);
		}
	}
	
	/// <summary>
	/// Called from every GUI pass, but rebuilds the lists only when more than a second has passed,
	/// so a new room list or filter shows up within about a second. Example: with filter 2, only
	/// rooms with level 2 are kept, and a wave 5 room among them is joinable only if
	/// XPToLevel(experiencePoints) is 5 or more.
	/// </summary>
	private void FilterRooms()
	{
		if (Time.time > lastFilterUpdate + 1.0f)
        {
			lastFilterUpdate = Time.time;
			
            List<RoomInfo> filteredRoomList = new List<RoomInfo>();
		
            List<RoomInfo> filteredJoinableRoomList = new List<RoomInfo>();

            for (int i = 0; i < rooms.Length; ++i) 
			{
                if (filter == - 1 || (filter > - 1 && (int)rooms[i].customProperties["level"] == filter)) 
				{
                    filteredRoomList.Add(rooms[i]);

                    if ((int)rooms[i].customProperties["wave"] <= Utility.XPToLevel(experiencePoints)) filteredJoinableRoomList.Add(rooms[i]);
                }
			}

            filteredRooms = filteredRoomList.ToArray();
            filteredJoinableRooms = filteredJoinableRoomList.ToArray();
        }
	}
	
	/// <summary>
	/// Sets every object in disableObjects active or inactive together.
	/// </summary>
	public void ToggleDisableObjects(bool isOn)
	{
		for (int i = 0; i < disableObjects.Length; i++)
		{
			disableObjects[i].SetActive(isOn);
		}
		
	}

    

    /// <summary>
    /// Takes one last speed sample, then restarts the release timer of the list being dragged so
    /// its momentum eases from that sample, and finally ends the drag.
    /// </summary>
    void OnTouchUp()
    {
        OnTouch();

		if (scrollType == ScrollType.Filters)
		{
			filterLerpTimer = 0.0f;
		}
		
		if (scrollType == ScrollType.Rooms)
		{
			roomLerpTimer = 0.0f;
		}
		
		if (scrollType == ScrollType.Buy)
		{
			buyLerpTimer = 0.0f;
		}
		
        scrollType = ScrollType.None;
    }
	
    /// <summary>
    /// Picks the drag target from where the touch lands. Outside the Buy screen, columns 0 to 31 of
    /// the 14-row band starting at row 4 are the room list and columns 31 to 40 are the filter
    /// column; on the Buy screen every touch drags the buy list.
    /// </summary>
    void OnTouchDown()
    {
        prevMousePosition = Input.mousePosition;
		
		
		if (menuState != MenuState.Buy)
		{
			if (InputControl.IsInRect(Input.mousePosition, new Rect(0, 4.0f * gridHeight, gridWidth * 31, gridHeight * 14)))
			{
				scrollType = ScrollType.Rooms;
			}
			else if (InputControl.IsInRect(Input.mousePosition, new Rect(gridWidth * 31, 4.0f * gridHeight, gridWidth * 9, gridHeight * 14)))
			{
				scrollType = ScrollType.Filters;
			}
			else
			{
				scrollType = ScrollType.None;
			}
		}
		else
		{
			scrollType = ScrollType.Buy;
		}
    }

    /// <summary>
    /// Measures the movement since the last sample, stores a speed only for the list being dragged,
    /// and then moves the reference point forward.
    /// </summary>
    void OnTouch()
    {
        deltaPosition = Input.mousePosition - prevMousePosition;

		switch (scrollType)
		{
			case ScrollType.Filters:
				lastFilterScrollSpeed = ScrollSpeed();
				break;
			
			case ScrollType.Rooms:
				lastRoomScrollSpeed = ScrollSpeed();
				break;
			
			case ScrollType.Buy:
				lastBuyScrollSpeed = ScrollSpeed();
				break;
		}
        
        prevMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// The speed is the drag direction times the drag length as a fraction of the screen diagonal,
    /// divided by the frame time with a floor of 0.05 s, times 75. Example on 1280x720 (diagonal
    /// about 1469): a 30 px drag in a 0.016 s frame gives 30/1469 ≈ 0.0204, divided by 0.05 is
    /// 0.41, times 75 ≈ 30.6.
    /// </summary>
    Vector2 ScrollSpeed()
    {
        return ((Vector2)deltaPosition.normalized * (deltaPosition.magnitude / new Vector2(Screen.width, Screen.height).magnitude) / Mathf.Max(Time.deltaTime, 0.05f)) * 75.0f;
    }

    /// <summary>
    /// When in a room, closes and hides it once it is full and opens and shows it otherwise, so the
    /// lobby lists only rooms that have space.
    /// </summary>
    void ToggleRoom()
    {
        if (PhotonNetwork.room != null)
        {
            if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
            {
                PhotonNetwork.room.open = false;
                PhotonNetwork.room.visible = false;
            }
            else
            {
                PhotonNetwork.room.open = true;
                PhotonNetwork.room.visible = true;
            }
        }
    }
	
	
	/// <summary>
	/// Adds the amount Utility.LevelUp returns for the current points and saves the new total at
	/// once.
	/// </summary>
	public void LevelUp()
	{
		experiencePoints += Utility.LevelUp(experiencePoints);
		PlayerPrefs.SetInt("ExperiencePoints", experiencePoints);
	}
	
	/// <summary>
	/// Going to the background normally disconnects from Photon. While an ad is showing, it instead
	/// pauses the message queue and starts the watchdog. On resume it restarts the queue, aborts
	/// the watchdog and clears isAdShown, so the next pause disconnects as usual.
	/// </summary>
	void OnApplicationPause(bool pause)
    {
        if (pause)
        {
			if (!isAdShown)
			{
				if (PhotonNetwork.connected)
				{
					PhotonNetwork.Disconnect();
				}
			}
			else
			{
				PhotonNetwork.isMessageQueueRunning = false;
				
                StartWatchDogThread();
			}
			
        }
        else
        {
			if (isAdShown)
			{
				isAdShown = false;
				
	            PhotonNetwork.isMessageQueueRunning = true;
				
                AbortWatchDogThread();
			}
        }
    }
	
	/// <summary>
	/// When focus returns, re-applies the stored audio flags from PlayerPrefs rather than from the
	/// fields. The zombie sources are only paused here, never restarted.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			if (PlayerPrefs.GetInt("IsMusicOn") == 0)
			{
				musicAS.Pause();
			}
			else
			{
				musicAS.Play();
			}
			
			for (int i = 0; i < zombieAS.Length; i++)
			{
				if (PlayerPrefs.GetInt("IsSoundOn") == 0)
				{
					zombieAS[i].volume = 0;
					zombieAS[i].Pause();
				}
			}
		}
	}

    void StartWatchDogThread()
    {
        watchDogThread = new Thread(WatchDogLoop);
		// Made a background thread so it does not keep the process alive on exit.
		watchDogThread.IsBackground = true;
        watchDogThread.Start();
    }


    void AbortWatchDogThread()
    {
        if (watchDogThread != null)
        {
            // Abort raises ThreadAbortException in the sleeping thread, which the catch in
            // WatchDogLoop logs.
            watchDogThread.Abort();
            watchDogThread = null;
        }
    }
    /// <summary>
    /// Sleeps for WatchDogDisconnectionTimeout seconds. If not aborted before then, it restarts the
    /// message queue and disconnects, so an ad left open too long still ends the session.
    /// </summary>
    void WatchDogLoop()
    {
        try
        {
            Thread.Sleep(1000 * Constants.WatchDogDisconnectionTimeout);
			
            PhotonNetwork.isMessageQueueRunning = true;
			
			PhotonNetwork.Disconnect();
			
			Debug.Log("Photon Disconnected Due To Background Inactivity");
        }
        catch
        {
            Debug.Log("Background Thread Abort");
        }
    }


	// Photon.
    void OnConnectedToPhoton()
    {
        Debug.Log("Photon Connected");
		
        // Gives the Photon player the current menu name as soon as the connection is made.
        PhotonNetwork.player.name = playerName;
    }
	
    void OnJoinedLobby()
    {
        Debug.Log("Joined Lobby" + PhotonNetwork.lobby.Name);
    }
	
    void OnJoinedRoom()
    {
        Debug.Log("Connected to Room");
		
        // Pauses message handling before the scene changes, so incoming messages are held rather
        // than handled by this menu.
        PhotonNetwork.isMessageQueueRunning = false;
		
		
        ToggleRoom();

        Application.LoadLevel("loading");
    }
	
    void OnCreatedRoom()
    {
        Debug.Log("Room Created : " + PhotonNetwork.room.name);
    }
	
	
    void OnReceivedRoomListUpdate()
    {
        // Replaces the whole list; FilterRooms picks up the change on its next timed pass.
        rooms = PhotonNetwork.GetRoomList(); 
    }
	
    void OnFailedToConnectToPhoton(object parameters)
    {
        Debug.Log("Connection Failed");

        menuState = MenuState.ConnectionFail;
    }
	
    void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconnected From Photon");

        ToggleRoom();

        // Only a disconnect that was not asked for shows the failure screen.
        if (!isDisconnecting) menuState = MenuState.ConnectionFail;
    }
	
    void OnPhotonCreateRoomFailed()
    {
        Debug.Log("Create Room Failed");
        menuState = MenuState.JoinFail;
    }
	
    void OnPhotonJoinRoomFailed()
    {
        Debug.Log("Join Room Failed");
        menuState = MenuState.JoinFail;
    }
	
    void OnConnectionFail()
    {
        Debug.Log("Connection Failed");

        menuState = MenuState.ConnectionFail;
    }
	
    void OnLeftRoom()
    {
        ToggleRoom();
    }

	
	
	
    /// <summary>
    /// Takes position and size as percentages of the screen and clamps the size between the min and
    /// max pixel values. An align value n shifts the rect by size*(n/2 - 0.5): 0 centres it on x, 1
    /// starts it at x, and 2 moves it half a width further. The font is min(w, h)/1.2 clamped to
    /// 8–90; for example, a 10% by 10% button on 1280x720 is 128x72 with font 60.
    /// </summary>
    private bool GUIButton(float x, float y, float width, float height, string text, HAlign halign = HAlign.CENTER, VAlign valign = VAlign.CENTER, float minX = 10, float minY = 10, float maxX = 1000, float maxY = 1000)
	{
		float screenWidth  = Screen.width;
		float screenHeight = Screen.height;
		
		float scaledWidth  = Mathf.Clamp(screenWidth  * width  / 100, minX, maxX);
		float scaledHeight = Mathf.Clamp(screenHeight * height / 100, minY, maxY);

		float x1 = x * screenWidth  / 100 + scaledWidth  * ((int) halign / 2.0f - 0.5f);
		float y1 = y * screenHeight / 100 + scaledHeight * ((int) valign / 2.0f - 0.5f);

		GUI.skin.button.fontSize = (int)Mathf.Clamp(Mathf.Min(scaledWidth / 1.2f, scaledHeight / 1.2f), 8, 90);
		return GUI.Button(new Rect(x1, y1, scaledWidth, scaledHeight), text);
	}
	
	
	/// <summary>
	/// Same placement and clamping as the text version, but shows an image and leaves the font size
	/// unchanged.
	/// </summary>
	private bool GUIButton(float x, float y, float width, float height, Texture image, HAlign halign = HAlign.CENTER, VAlign valign = VAlign.CENTER, float minX = 10, float minY = 10, float maxX = 1000, float maxY = 1000)
	{
		float screenWidth  = Screen.width;
		float screenHeight = Screen.height;
		
		float scaledWidth  = Mathf.Clamp(screenWidth  * width  / 100, minX, maxX);
		float scaledHeight = Mathf.Clamp(screenHeight * height / 100, minY, maxY);

		float x1 = x * screenWidth  / 100 + scaledWidth  * ((int) halign / 2.0f - 0.5f);
		float y1 = y * screenHeight / 100 + scaledHeight * ((int) valign / 2.0f - 0.5f);

		return GUI.Button(new Rect(x1, y1, scaledWidth, scaledHeight), image);
	}
	
	
	void OnAdColonyAdViewed (bool ad_shown)
	{

	}
	
	/// <summary>
	/// Sets isAdShown before showing the ad, so the pause the ad causes keeps the Photon
	/// connection.
	/// </summary>
	void AdMob_interstitialReceivedAdEvent()
	{
		isAdShown = true;

		Utility.ShowAdmobInterstitial();
	}
}
