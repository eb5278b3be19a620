/*
 * Builds the loading scene and one level scene, which all six level names share. The Level method
 * creates the managers, the spawn point groups and the barriers with their break and repair
 * trigger areas. It hands the HUD textures, texts, cameras and on-screen buttons to LevelManager,
 * and the button callbacks call back into LevelManager and ShopManager. It also builds the player,
 * first-aid kit and zombie prefabs and registers them by name. Bones gives each zombie and its
 * ragdoll the same bone names, so the ragdoll can copy the zombie's pose and find the limb that
 * was hit.
 */
using UnityEngine;

// The loading screen and the six levels: spawn points, barriers, the HUD texts, the on-screen controls and the
// player, zombie and first-aid kit prefabs (also the Resources that PhotonNetwork.Instantiate loads by name).
public static partial class Scenes
{
	/// <summary>
	/// Its body adds PlayerWeapons and the weapon children to the player object, and Player relies
	/// on that when it fills swat.weapons.
	/// </summary>
	static partial void SetupWeapons(GameObject player, ShopManager shop);

	/// <summary>
	/// The names "level0" to "level5" all map to the same Level method, so every level scene built
	/// here has the same layout.
	/// </summary>
	static partial void RegisterLevels()
	{
		EngineHost.RegisterScene("loading", Loading);
		for(int i = 0; i < 6; i++)
			EngineHost.RegisterScene("level" + i, Level);
	}

	/// <summary>
	/// The 14 sprites are blank and named "progress0" to "progress13" in order, which gives the
	/// loading manager one frame per array slot.
	/// </summary>
	static void Loading()
	{
		MainCamera();
		LoadingScreenManager m = new GameObject("Loading").AddComponent<LoadingScreenManager>();
		m.loading = new GameObject("Hint").AddComponent<TextMesh>();
		m.progressBar = new GameObject("Progress Bar").AddComponent<SpriteRenderer>();
		m.progressBars = new Sprite[14];
		for(int i = 0; i < 14; i++)
			m.progressBars[i] = new Sprite { name = "progress" + i };
	}

	/// <summary>
	/// Children are named from 1, so Points("Street", a, b) makes "Street 1" at a and "Street 2" at
	/// b, placed relative to a group that sits at the origin.
	/// </summary>
	static GameObject Points(string name, params Vector3[] points)
	{
		GameObject group = new GameObject(name);
		for(int i = 0; i < points.Length; i++)
			Child(name + " " + (i + 1), group, points[i]);
		return group;
	}

	/// <summary>
	/// The active flag is set before the component is added, so "Money Transfer" and "Wave" start
	/// hidden while "Game Log" starts shown.
	/// </summary>
	static GUIText Text(string name, bool active)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		return go.AddComponent<GUIText>();
	}

	/// <summary>
	/// Either callback may be null, and then that edge of the press does nothing.
	/// </summary>
	static EasyButton Button(string name, System.Action onDown = null, System.Action onUp = null)
	{
		EasyButton b = new GameObject(name).AddComponent<EasyButton>();
		b.onDown = onDown;
		b.onUp = onUp;
		return b;
	}

	static void Level()
	{
		new GameObject("AnimStates").AddComponent<SWATAnimStates>().gameObject.AddComponent<ZombieAnimStates>();
		Camera main = MainCamera();
		// The fade is created disabled, so it draws nothing until it is enabled; OnEnable then
		// resets alpha to 0 and it reaches full black after fadeLength (2) real seconds.
		LevelLoadFade fade = new GameObject("Fade").AddComponent<LevelLoadFade>();
		fade.fadeTexture = Tex("fade");
		fade.fadeLength = 2f;
		fade.enabled = false;
		new GameObject("GameConsole").AddComponent<Mivalix.GameConsole>().isConsoleEnabled = true;
		new GameObject("NetworkManager").AddComponent<PhotonView>().gameObject.AddComponent<NetworkManager>();
		new GameObject("PingManager").AddComponent<PingManager>();
		new GameObject("VolumeFog");

		Points("MultiplayerWatch", new Vector3(0, 20, -20), new Vector3(20, 20, 0));
		Points("Player Spawn Points", new Vector3(0, 1, 0), new Vector3(4, 1, 4), new Vector3(-4, 1, -4));
		GameObject zombieSpawns = new GameObject("Zombie Spawn Points");
		// Street and Park are nested under one parent at the origin, so their points keep the
		// world positions given here.
		Points("Street", new Vector3(30, 0, 0), new Vector3(30, 0, 10)).transform.parent = zombieSpawns.transform;
		Points("Park", new Vector3(-30, 0, 0), new Vector3(-30, 0, -10)).transform.parent = zombieSpawns.transform;
		Points("Zombie Climb Points", new Vector3(0, 0, 30));
		Points("Zombie Jump Points", new Vector3(0, 6, -30));
		// Barriers at x = 10 and x = -10; Barrier puts each break area on the outer side and each
		// repair area on the inner side.
		Barrier("Barrier East", new Vector3(10, 0, 0));
		Barrier("Barrier West", new Vector3(-10, 0, 0));
		Mesh("Building", new Vector3(0, 0, 40), new Vector3(20, 10, 10));

		GameObject watchCam = new GameObject("Watch Camera");
		watchCam.AddComponent<Camera>();
		watchCam.SetActive(false);

		GameObject level = new GameObject("LevelManager");
		LevelManager lm = level.AddComponent<LevelManager>();
		ShopManager shop = level.AddComponent<ShopManager>();
		// The scene's saved value: the shop starts closed.
		shop.isShopOn = false;
		lm.skin = Skin();
		lm.healthTexture = Tex("health");
		lm.ammoTexture = Tex("ammo");
		lm.moneyTexture = Tex("money");
		lm.killTexture = Tex("kill");
		lm.timerTex = Tex("timer");
		lm.timerBgTex = Tex("timerBg");
		lm.videoTex = Tex("video");
		lm.moneyTransfer = Text("Money Transfer", false).gameObject;
		lm.wave = Text("Wave", false).gameObject;
		lm.gameLog = Text("Game Log", true);
		lm.directionalLight = new GameObject("Directional Light").AddComponent<Light>();
		lm.connectionManager = new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
		lm.activeCamera = main.transform;
		lm.watchCam = watchCam;

		lm.pauseButton = Button("pause", lm.ToggleGame);
		lm.shopButton = Button("shop", () => shop.ToggleShop(true));
		lm.skipButton = Button("skip", () => lm.ToggleFastBreak(true));
		lm.healthPackButton = Button("healthpack", lm.UseHealthPack);
		// Repair is a hold: isRepairing is true only between press and release, and
		// BarrierManager.Update adds health only while it is true.
		lm.repairButton = Button("repair", () => lm.isRepairing = true, () => lm.isRepairing = false);
		lm.reloadButton = Button("reload");
		// lm.playerWeapons is read at press time, not now, so it only has to be set by the time
		// the button is used.
		lm.fireButton = Button("fire", () => lm.playerWeapons.CurrentWeaponBehaviorComponent.shooting = true, () => lm.playerWeapons.CurrentWeaponBehaviorComponent.shooting = false);
		lm.secondaryFireButton = Button("secondaryfire");
		lm.switchWeaponsButton = Button("switch");
		lm.talkButton = Button("talk");
		lm.moveJoystick = new GameObject("move").AddComponent<EasyJoystick>();

		// The single-player copy skips the network parts; the "FpsPUN" copy gets them and is
		// registered for network spawning.
		lm.singleFPS = Player("FPS Player", false, shop);
		EngineHost.RegisterResource("FpsPUN", Player("FpsPUN", true, shop));
		GameObject walkieTalkie = EngineHost.Prefab("WalkieTalkie");
		walkieTalkie.AddComponent<PhotonView>();
		walkieTalkie.AddComponent<WalkieTalkie>();
		EngineHost.RegisterResource("WalkieTalkie", walkieTalkie);

		lm.firstAidKit = EngineHost.Prefab("FirstAidKit");
		lm.firstAidKit.tag = Strings.TagFirstAidKit;
		// A trigger collider, so the kit reports overlaps without blocking movement.
		lm.firstAidKit.AddComponent<BoxCollider>().isTrigger = true;
		lm.firstAidKit.AddComponent<PhotonView>();
		EngineHost.RegisterResource("FirstAidKit", lm.firstAidKit);

		// One blood prefab and one ragdoll prefab are shared by every regular and boss zombie
		// built below.
		GameObject blood = EngineHost.Prefab("Blood");
		blood.AddComponent<ParticleSystem>();
		blood.AddComponent<ShurikenAutoDestruct>();
		GameObject ragdoll = EngineHost.Prefab("Zombie Ragdoll");
		ragdoll.AddComponent<CreateZombieRagdoll>().destroyTimeout = 10f;
		// With ragdoll set, each bone gets a Rigidbody, which CreateZombieRagdoll needs to push
		// the hit limb.
		Bones(ragdoll, true);
		lm.zombies = new GameObject[Strings.ZombiePrefabNames.Length];
		for(int i = 0; i < lm.zombies.Length; i++)
			lm.zombies[i] = Zombie(Strings.ZombiePrefabNames[i], 10f, 20f, blood, ragdoll);
		lm.bossZombies = new GameObject[Strings.ZombieBossPrefabNames.Length];
		for(int i = 0; i < lm.bossZombies.Length; i++)
			lm.bossZombies[i] = Zombie(Strings.ZombieBossPrefabNames[i], 30f, 40f, blood, ragdoll);
	}

	static void Barrier(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		BarrierManager barrier = go.AddComponent<BarrierManager>();
		go.AddComponent<AudioSource>();
		barrier.maxHealth = 100f;
		// Mesh places the boards at the barrier's world position; reparenting them keeps that
		// place, so hiding the boards hides the barrier's visible wall and collider.
		barrier.boards = Mesh("Boards", position, new Vector3(1, 3, 6));
		barrier.boards.transform.parent = go.transform;
		// PlaySoundFX indexes this array by (int)BarrierSoundFX, so the order Drop, Hit, Restore
		// has to follow that enum.
		barrier.soundFX = new[] { Clip("barrierDrop"), Clip("barrierHit"), Clip("barrierRestore") };
		// Worked example: East at x = 10 gives a break area at 12 and a repair area at 8; West at
		// -10 gives -12 and -8.
		Area(name + " Break Area", Strings.TagBreakTrigger, TriggerType.Break, barrier, position + new Vector3(Mathf.Sign(position.x) * 2, 0, 0));
		Area(name + " Repair Area", Strings.TagRepairTrigger, TriggerType.Repair, barrier, position - new Vector3(Mathf.Sign(position.x) * 2, 0, 0));
	}

	/// <summary>
	/// A 2 by 3 by 6 trigger box with the given tag; its TriggerManager points back at the barrier
	/// it serves.
	/// </summary>
	static void Area(string name, string tag, TriggerType type, BarrierManager barrier, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(2, 3, 6);
		TriggerManager trigger = go.AddComponent<TriggerManager>();
		trigger.triggerType = type;
		trigger.barrierManager = barrier;
	}

	// The FPS asset's player: root, "FPS", "Player" (controller, collider on the player layer 11), its weapons.
	// The co-op one also has the body others see ("SWAT") and the network parts.
	static GameObject Player(string name, bool pun, ShopManager shop)
	{
		GameObject root = EngineHost.Prefab(name);
		GameObject fps = Child("FPS", root, Vector3.zero);
		GameObject player = Child("Player", fps, Vector3.zero);
		player.tag = Strings.TagPlayer;
		player.layer = 11;
		player.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		player.AddComponent<FPSPlayer>();
		player.AddComponent<InputControl>();
		player.AddComponent<Ironsights>();
		player.AddComponent<SmoothMouseLook>();
		GameObject playerCamera = Child("Camera", player, new Vector3(0, 0.8f, 0));
		SetupWeapons(player, shop);
		// The single-player prefab ends here, without the network body.
		if(!pun)
			return root;

		root.AddComponent<PhotonView>();
		NetworkSWAT swat = root.AddComponent<NetworkSWAT>();
		root.AddComponent<WalkieTalkie>();
		GameObject body = Child("SWAT", root, Vector3.zero);
		body.AddComponent<Animator>();
		body.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		Child("Name", body, new Vector3(0, 2.2f, 0)).AddComponent<TextMesh>();
		swat.fireAS = body.AddComponent<AudioSource>();
		swat.reloadAS = Child("Reload Sound", body, Vector3.zero).AddComponent<AudioSource>();
		swat.weapon = Child("Weapon Holder", body, new Vector3(0.3f, 1.3f, 0.4f)).transform;
		// The muzzle flash sits 0.8 ahead of the weapon holder, under a "Weapon" child.
		Child("Flash", Child("Weapon", swat.weapon.gameObject, Vector3.zero), new Vector3(0, 0, 0.8f)).AddComponent<MeshRenderer>();
		swat.leftWeaponPos = Child("Left Weapon Pos", body, new Vector3(-0.2f, 1.3f, 0.8f)).transform;
		swat.rightWeaponPos = Child("Right Weapon Pos", body, new Vector3(0.3f, 1.3f, 0.4f)).transform;
		swat.playerCamera = playerCamera.transform;
		swat.weapons = player.GetComponent<PlayerWeapons>();
		return root;
	}

	// A zombie's bones: the spine with the head, and the hands its attacks reach from.
	static void Bones(GameObject root, bool ragdoll)
	{
		GameObject spine = Child("spine", root, new Vector3(0, 1, 0));
		// The head hangs under the spine, which gives the path "spine/head" that Zombie looks up.
		GameObject[] bones = { spine, Child("head", spine, new Vector3(0, 0.6f, 0)), Child("leftHand", root, new Vector3(-0.4f, 1.2f, 0.4f)), Child("rightHand", root, new Vector3(0.4f, 1.2f, 0.4f)) };
		if(ragdoll)
			foreach(GameObject bone in bones)
				bone.AddComponent<Rigidbody>();
	}

	static GameObject Zombie(string name, float minDamage, float maxDamage, GameObject blood, GameObject ragdoll)
	{
		GameObject go = EngineHost.Prefab(name);
		go.tag = Strings.TagZombie;
		go.AddComponent<PhotonView>();
		// The Animator is given three layers, and the NavMeshAgent stops 1.5 units short of its
		// target.
		go.AddComponent<Animator>().layerCount = 3;
		go.AddComponent<NavMeshAgent>().stoppingDistance = 1.5f;
		go.AddComponent<AudioSource>();
		// Kinematic, so physics does not move the body and the collider still takes hits.
		go.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 1, 0);
		body.size = new Vector3(0.8f, 2, 0.8f);
		ZombieManager manager = go.AddComponent<ZombieManager>();
		NetworkZombie zombie = go.AddComponent<NetworkZombie>();
		Bones(go, false);
		zombie.zombieManager = manager;
		zombie.blood = blood;
		zombie.deathPrefab = ragdoll;
		zombie.attackClips = new[] { Clip("attack") };
		zombie.deathClips = new[] { Clip("death") };
		zombie.growlingClips = new[] { Clip("growl") };
		zombie.screamingClips = new[] { Clip("scream1"), Clip("scream2"), Clip("scream3"), Clip("scream4") };
		zombie.headshotClips = new[] { Clip("headshot") };
		zombie.minAttackDamage = minDamage;
		zombie.maxAttackDamage = maxDamage;
		// These paths match the names Bones just created; with other names, Find returns null.
		zombie.head = go.transform.Find("spine/head");
		zombie.leftHand = go.transform.Find("leftHand");
		zombie.rightHand = go.transform.Find("rightHand");
		// Registered under the zombie's own name, so network instantiation by that name builds
		// this object.
		EngineHost.RegisterResource(name, go);
		return go;
	}
}
