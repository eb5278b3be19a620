/*
 * Holds game-wide tuning values: joystick input slot indexes, timeouts, notification delays in
 * seconds with matching coin rewards, zombie, repair, score and revive parameters, default
 * settings and shop quantities. Only ZombieSpawnTimeout computes anything, turning a wave number
 * into a spawn interval.
 */
using UnityEngine;

public class Constants {

		/// <summary>
		/// The JKey slot indexes are static fields rather than const, so they can be reassigned at
		/// run time; Strings declares string keys with these same names.
		/// </summary>
		public static int JKeyFire = 0;
		public static int JKeyReload = 1;
		public static int JKeySwitch = 2;
		public static int JKeyEscape = 3;
		public static int JKeyRepair = 4;

		public const float PlayerLocationCheckTimeout = 2.0f;
		public const float ZombieAttackTimeout = 1.0f;
		public const float NextInterstitialAdShowDelay = 240.0f;
		public const float MinInterstitialAdShowDelay = 30.0f;

		public const int WatchDogDisconnectionTimeout = 45;

		/// <summary>
		/// Delays are in seconds: 24 * 60 * 60 = 86,400 per day, so three days is 259,200, one week
		/// 604,800 and one month, taken as 30 days, 2,592,000.
		/// </summary>
		public const int NotificationDelayOneDay = 24 * 60 * 60;
		public const int NotificationDelayThreeDays = 3 * NotificationDelayOneDay;
		public const int NotificationDelayOneWeek = 7 * NotificationDelayOneDay;
		/// <summary>
		/// This is 14 days, or 1,209,600 seconds.
		/// </summary>
		public const int NotificationDelayTwoWeeks = 14 * NotificationDelayOneDay;
		public const int NotificationDelayOneMonth = 30 * NotificationDelayOneDay;

		/// <summary>
		/// Each reward pairs by name with the delay above, e.g. NotificationOneWeekReward with
		/// NotificationOneWeekDelay.
		/// </summary>
		public const int NotificationOneDayReward = 300;
		public const int NotificationThreeDaysReward = 1000;
		public const int NotificationOneWeekReward = 4000;
		public const int NotificationTwoWeeksReward = 10000;
		public const int NotificationOneMonthReward = 20000;

		/// <summary>
		/// Four ascending thresholds, starting at zero.
		/// </summary>
		public static readonly float[] PingLimits = { 0f, 150f, 300f, 500f };

		//// GAME RELATED CONSTANTS

		//Zombie attack parameters
		public const float ZombieBarrierDamageMin = 35;
		public const float ZombieBarrierDamageMax = 40;

		//Machine related parameters
		public const float StartTimeout = 8f;
		public const float BetweenWavesTimeout = 30.0f;

		/// <summary>
		/// Falls linearly with the wave and is capped at wave 10: wave 1 gives -0.3888889 +
		/// 4.388889 = 4.0 (ZombieSpawnTimeoutMax) and wave 10 gives 0.5 (ZombieSpawnTimeoutMin).
		/// Wave 5 gives about 2.44.
		/// </summary>
		public static float ZombieSpawnTimeout(int wave) {
				// Only an upper cap; every wave past 10 gets the same 0.5.
				wave = Mathf.Min(wave, 10);
				return -0.3888889f * wave + 4.388889f;
		}

		//Gameplay GAMEPLAY
		public const int MaxConcurrentZombies = 12;
		public const float ZombieSpawnTimeoutMin = .5f;
		public const float ZombieSpawnTimeoutMax = 4f;
		public const float ZombieAutoKillDistance = 100;

		//Repair GAMEPLAY
		public const float RepairSpeed = 40.0f; //Per second
		public const float BarrierAttackDuration = 5;

		//Score GAMEPLAY
		public const float KillScore = 2;

		//Monetary GAMEPLAY
		public const int StartingCoins = 5000;

		//Default User Settings
		public const int DefaultPrimaryWeapon = 8;
		public const int DefaultSecondaryWeapon = 12;
		public const int DefaultGraphicsSetting = 2;
		public const float DefaultSensitivitySetting = 2f;
		public const float BarrierRepairScore = 5f;

		//First Aid Kit
		public const float FirstAidKitMinHeal = 20;
		public const float FirstAidKitMaxHeal = 40;
		public const float FirstAidKitButtonHeal = 60;
		public const float FirstAidKitDisappearTimeout = 15;

		//Revive
		public const float ReviveHealth = 40;

		//Score
		public const float ZombieDamageScore = 0.02f;

		//Reticle
		public const float RepairReticleTimeout = 0.35f;

		//Money Transfer
		public const float MoneyTransferWaitTimeout = 1f;
		public const float MoneyTransferStayTimeout = 4f;
		public const float MoneyTransferFadeoutTimeout = 3f;

		//Special Waves
		public const int BossWave = 3;
		/// <summary>
		/// On BossWave this many zombies are meant to appear, each with its health multiplied by
		/// BossHealthMultiplier.
		/// </summary>
		public const int BossZombieCount = 10;
		public const int BossHealthMultiplier = 10;
		public const float DisconnectTimeout = 3f;
		public const float GameLogTimeout = 3f;

		//Network parameters
		public const int PingRecordInterval = 30;
		public const float MinPingDiffToSwitchMaster = 30f;

		public const float BetweenWavesFast = 10.0f;
		/// <summary>
		/// Held as whole seconds, per its own comment.
		/// </summary>
		public const int MaxWalkieTalkieDuration = 3; //Three seconds

		//Shop Related
		public const int DefaultHealthPackBuy = 20;
		public const int DefaultInstaReviveBuy = 20;

		public const int AdReward = 200;
		public const float PaidReviveHealth = 100;
}
