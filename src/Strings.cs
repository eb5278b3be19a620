/*
 * A central table of string literals: prefab names for regular and boss zombies, notification
 * titles and loading hints, scene names, PlayerPrefs keys, object tags, animator parameters,
 * option keys, joystick keys, notification IDs and ad SDK identifiers. It holds data only and does
 * no work of its own.
 */
using System;

public class Strings {

		/// <summary>
		/// readonly fixes only the array reference; its elements can still be replaced at run time.
		/// Each name has to match a prefab's name exactly for any lookup by name to find it.
		/// </summary>
		public static readonly string[] ZombiePrefabNames = {
				"ZombieDerrick",
				"ZombieFuz",
				"ZombieGirlScout",
				"ZombieGirlZombie",
				"ZombieJill",
				"ZombieMortimer",
				"ZombieRockstar",
				"ZombieSurvivor",
				"ZombieYaku",
				"ZombieZombie"
		};

		/// <summary>
		/// Kept apart from the regular list so boss zombies can be picked separately.
		/// </summary>
		public static readonly string[] ZombieBossPrefabNames = {
				"ZombieAlien",
				"ZombieMutant"
		};

		/// <summary>
		/// Ten titles; any code that picks one by index needs a value from 0 to 9.
		/// </summary>
		public static readonly string[] NotificationTitles = {
				"Zombies missed your bullets!",
				"Zombies overran the city! We need you!",
				"Walking deads invaded the city!",
				"Zombie plague wiped out your friends!",
				"Join your friends making a last stand!",
				"Zombies are rising! Gear up and fight!",
				"Fight against zombies is still going on!",
				"Your beloved city is in ruins!",
				"Your friends are under attack!",
				"Get yourself together and start killing!"
		};

		/// <summary>
		/// Twenty-one hints, one per line of text.
		/// </summary>
		public static readonly string[] Hints = {
				"Watch a video to revive",
				"Don't forget to buy ammo!",
				"Repair barriers to earn credits",
				"Buy Health Pack to heal yourself",
				"Watch a video to earn free credits",
				"Repair barriers to keep zombies out",
				"Disable audio for better performance",
				"Press >> button to fast forward breaks",
				"Zombies get more powerful on each wave",
				"Buy Double Score to earn double credits",
				"You can set look sensitivity from options",
				"Buy Instant Revive Pack to revive instantly",
				"Use a joystick for better gaming experience",
				"Check your connection quality for Co-op Play",
				"Upgrade your weapons to kill powerful zombies",
				"Shoot zombies in the head to kill them faster",
				"Kill zombies in the air to get double credits",
				"Switch to your weapon when you are out of ammo",
				"Lower graphics settings for better performance",
				"Check updates frequently to get new game modes",
				"You can't join waves higher than your XP level"
		};

		//Scenes
		public const string LevelToBeLoaded = "LevelToBeLoaded";
		/// <summary>
		/// Scene names must match the scenes in the build settings for loading by name to find
		/// them.
		/// </summary>
		public const string GameLevel = "game";
		public const string MenuLevel = "menu";
		public const string LoadingLevel = "loading";
		public const string AsyncLevel = "level";

		//Player preferences
		public const string PKeyEquippedPrimaryShopIndex = "EquippedPrimaryShopIndex";
		/// <summary>
		/// PlayerPrefs keys. Values are stored under the literal text, so renaming a literal leaves
		/// values saved under the old name unread.
		/// </summary>
		public const string PKeyEquippedPrimaryWeaponsIndex = "EquippedPrimaryWeaponsIndex";
		public const string PKeyEquippedSecondaryShopIndex = "EquippedSecondaryShopIndex";
		public const string PKeyEquippedSecondaryWeaponsIndex = "EquippedSecondaryWeaponsIndex";
		public const string PKeyCoins = "Coins";
		public const string PKeyExperiencePoints = "ExperiencePoints";
		public const string PKeyIsSinglePlayer = "IsSinglePlayer";
		public const string PKeyRemoveAds = "RemoveAds";
		public const string PKeyDoubleScore = "DoubleScore";
		/// <summary>
		/// Stored under "InstaRevive", which differs from the constant's name; code should always
		/// read and write through the constant.
		/// </summary>
		public const string PKeyInstantRevive = "InstaRevive";
		public const string PKeyHealthPack = "HealthPack";
		public const string PKeyArmor = "Armor";
		public const string PKeyPiercingBullet = "PiercingBullet";
		public const string PKeyLastAdShown = "LastAdShown";
		public const string PKeyCoinToGive = "CoinToGive";

		//Game Tags
		public const string TagZombie = "Zombie";
		/// <summary>
		/// Tags have to exist in the project's tag list before CompareTag or tag lookups can match
		/// them.
		/// </summary>
		public const string TagPlayer = "Player";
		public const string TagPlayerContainer = "PlayerContainer";
		public const string TagBreakTrigger = "BreakTrigger";
		public const string TagRepairTrigger = "RepairTrigger";
		public const string TagFirstAidKit = "FirstAidKit";

		//Animation parameters
		public const string AnimParamRipOff = "ripoff";
		/// <summary>
		/// These must match the parameter names in the animator controller, including case.
		/// </summary>
		public const string AnimParamAttack = "attack";
		public const string AnimParamState = "state";
		public const string AnimParamDeath = "death";
		public const string AnimParamReaction = "reaction";
    
		//GameOptions
		public const string OptIsSoundOn = "IsSoundOn";
		/// <summary>
		/// Option keys, stored the same way as the PlayerPrefs keys above.
		/// </summary>
		public const string OptIsMusicOn = "IsMusicOn";
		public const string OptIsJoystickOn = "IsJoystickOn";
		public const string OptSensitivity = "Sensitivity";
		public const string OptGraphicsSetting  = "GraphicsSetting";
		public const string OptPlayerName  = "PlayerName";


		//Joystick Key Codes
		public const string JKeyFire = "JKeyFire";
		/// <summary>
		/// Same names as the integer slot indexes in Constants.
		/// </summary>
		public const string JKeyReload = "JKeyReload";
		public const string JKeySwitch = "JKeySwitch";
		public const string JKeyEscape = "JKeyEscape";
		public const string JKeyRepair = "JKeyRepair";

		//Notification IDs
		public const string NotificationOneDayID = "NotificationOneDay";
		/// <summary>
		/// One ID per delay in Constants, from one day to one month.
		/// </summary>
		public const string NotificationThreeDaysID = "NotificationThreeDays";
		public const string NotificationOneWeekID = "NotificationOneWeek";
		public const string NotificationTwoWeeksID = "NotificationTwoWeeks";
		public const string NotificationOneMonthID = "NotificationOneMonth";

		//Animations
		public const string AnimNameAttack = "zombie_attack_2";

		//Animation Layers
		public const string AnimLayerBase = "Base Layer";

		public const string PKeyNotificationID = "NotificationID";
		public const string PKeyLastNotification = "LastNotification";


		//SDKs
		//Adcolony
		public const string adcolonyAndroidAppId = "YOUR_ADCOLONY_ANDROID_APP_ID";
		/// <summary>
		/// Utility's AdColony calls pass only the Android identifiers.
		/// </summary>
		public const string adcolonyIOSAppId = "";
		public const string adcolonyAndroidVideoId = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";
		public const string adcolonyIOSVideoId = "";
		public const string adcolonyAndroidRewardId = "YOUR_ADCOLONY_ANDROID_REWARD_ZONE_ID";
		public const string adcolonyIOSRewardId = "";

		//Admob
		public const string admobAndroidBannerId = "YOUR_ADMOB_ANDROID_BANNER_ID";
		/// <summary>
		/// Utility passes this as the Android interstitial ID and uses the banner ID for
		/// createBanner.
		/// </summary>
		public const string admobAndroidInterstitialId = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
		public const string admobIOSBannerId = "";
		public const string admobIOSInterstitialId = "";

		//Heyzap
		public const string heyzapAppId = "YOUR_HEYZAP_APP_ID";
}
