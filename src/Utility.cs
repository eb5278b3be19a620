/*
 * Static helpers for an XP-to-level curve, random room names built from spelling-alphabet words,
 * and ad and app-rating SDK calls. Level is floor(0.06 * sqrt(xp)) + 1, LevelToXP inverts that
 * curve, and the other XP methods are built on those two. Most ad calls first check the RemoveAds
 * PlayerPrefs flag and do nothing, or report not ready, when it is non-zero; HideAdmobBanner and
 * the AdColony calls skip that check.
 */
using System;
using UnityEngine;
using Mivalix;

public class Utility {
		/// <summary>
		/// 26 codes and, below, 10 digit words; both are public mutable arrays.
		/// </summary>
		public static string[] MilitaryCodes = { "Alfa", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel", "India", "Juliett", "Kilo", "Lima", "Mike", "November", "Oscar", "Papa", "Quebec", "Romeo", "Sierra", "Tango", "Uniform", "Victor", "Whiskey", "X-Ray", "Yankee", "Zulu" };


		public static string[] MilitaryDigits = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };

		public Utility () {}

		/// <summary>
		/// Traced: xp 277 gives 0.06 * 16.64 = 0.998, so level 1; xp 278 gives 1.0004, so level 2.
		/// Level 3 starts at 1112.
		/// </summary>
		public static int XPToLevel (int experiencePoints) {
				return Mathf.FloorToInt (0.06f * Mathf.Sqrt (experiencePoints)) + 1;
		}

		/// <summary>
		/// Returns the first XP of level + 1: level 1 gives floor(16.667^2) + 1 = 278, level 2
		/// gives floor(1111.1) + 1 = 1112, level 0 gives 1.
		/// </summary>
		public static int LevelToXP (int level) {
				return Mathf.FloorToInt (Mathf.Pow (level / 0.06f, 2)) + 1;
		}

		/// <summary>
		/// Start of the current level, e.g. xp 500 (level 2) gives LevelToXP(1) = 278. For level 1
		/// it gives 1, although level 1 also includes xp 0.
		/// </summary>
		public static int LevelStartXP (int experiencePoints) {
				return LevelToXP (XPToLevel (experiencePoints) - 1);
		}

		/// <summary>
		/// Returns the absolute XP at which the next level begins, not the amount left: xp 500
		/// gives 1112.
		/// </summary>
		public static int UntilNextLevel (int experiencePoints) {
				return LevelToXP (XPToLevel (experiencePoints));
		}

		public static float CurrentXPLevelUpRatio (int experiencePoints) {
				int levelStartXP = LevelStartXP (experiencePoints);
				int nextLevelXP = UntilNextLevel (experiencePoints);
				// For xp 500: (500 - 278) / (1112 - 278) = 222 / 834, about 0.27. The clamp turns
				// xp 0, where (0 - 1) / 277 is negative, into 0.
				return Mathf.Clamp ((float)(experiencePoints - levelStartXP) / (nextLevelXP - levelStartXP), 0, 1);
		}

		public static int LevelUp (int experiencePoints) {
				Debug.Log (
						"Experience points : " + experiencePoints
						+ "\nCurrent level : " + XPToLevel (experiencePoints)
						+ "\nNext level : " + XPToLevel (UntilNextLevel (experiencePoints))
						+ "; " + UntilNextLevel (experiencePoints)
						+ "\nCurrent level : " + XPToLevel (LevelStartXP (experiencePoints))
						+ "; " + LevelStartXP (experiencePoints)
						+ "\nRequired for next: " + ((UntilNextLevel (experiencePoints) - LevelStartXP (experiencePoints)))
						+ "\nLevel up: " + XPToLevel (experiencePoints + UntilNextLevel (experiencePoints) - LevelStartXP (experiencePoints))
						+ ";" + (experiencePoints + UntilNextLevel (experiencePoints) - LevelStartXP (experiencePoints))
						);
				// Returns the XP span of the current level, 834 for xp 500; the log above only
				// prints the intermediate values.
				return UntilNextLevel (experiencePoints) - LevelStartXP (experiencePoints);
		}

		public static string RandomRoomName ()
		{
				// The two codes may repeat, e.g. "Kilo Kilo Three"; there are 26 * 26 * 10 = 6,760
				// possible names.
				return MilitaryCodes [UnityEngine.Random.Range(0, MilitaryCodes.Length)] + " " + MilitaryCodes [UnityEngine.Random.Range(0, MilitaryCodes.Length)] + " " + MilitaryDigits [UnityEngine.Random.Range(0, MilitaryDigits.Length)];
		}
		public static void RequestAdmobInterstitial () {
				if (PlayerPrefs.GetInt (Strings.PKeyRemoveAds, 0) == 0) {
						AdMob.requestInterstital (Strings.admobAndroidInterstitialId, string.Empty);
				}
		}

		public static void ShowAdmobInterstitial () {
				if (PlayerPrefs.GetInt (Strings.PKeyRemoveAds, 0) == 0) {
						AdMob.displayInterstital ();
				}
		}

		public static bool IsAdmobInterstitialReady () {
				if (PlayerPrefs.GetInt (Strings.PKeyRemoveAds, 0) == 0) {
						// Reports not ready whenever ads are removed, so callers never try to show
						// one.
						return AdMob.isInterstitalReady();} else {
						return false;
				}
		}

		public static void ShowAdmobBanner () {
				if (PlayerPrefs.GetInt (Strings.PKeyRemoveAds, 0) == 0) {
						// The first argument is passed empty and the Android banner ID second.
						AdMob.createBanner (	string.Empty,
																Strings.admobAndroidBannerId,
																AdMobBanner.SmartBanner,
																AdMobLocation.BottomCenter);
				}
		}

		public static void HideAdmobBanner () {
				AdMob.destroyBanner ();
		}

		public static void AdcolonyConfigure() {
				AdColony.Configure(	"1.0",
														Strings.adcolonyAndroidAppId,
														Strings.adcolonyAndroidVideoId,
														Strings.adcolonyAndroidRewardId);
		}

		public static void ShowAdColonyVideoAd () {
				AdColony.ShowVideoAd (Strings.adcolonyAndroidVideoId);
		}

		public static void ShowAdColonyRewardAd () {
				AdColony.ShowV4VC(false, Strings.adcolonyAndroidRewardId);
		}

		public static bool IsAdColonyVideoAdAvailable () {
				return AdColony.IsVideoAvailable(Strings.adcolonyAndroidVideoId);
		}

		public static bool IsAdColonyRewardAdAvailable () {
				return AdColony.IsVideoAvailable(Strings.adcolonyAndroidRewardId);
		}

		public static void InitializeHeyzap () {
				if (PlayerPrefs.GetInt (Strings.PKeyRemoveAds, 0) == 0) {
						HeyzapAds.start (Strings.heyzapAppId, HeyzapAds.FLAG_NO_OPTIONS);
				}
		}

		public static void ShowHeyzapInterstitial () {
				if (PlayerPrefs.GetInt (Strings.PKeyRemoveAds, 0) == 0) {
						HZInterstitialAd.show();
				}
		}

		public static void RateApp () {
				// Button titles are set before the review prompt is requested.
				EtceteraAndroid.askForReviewSetButtonTitles ("I'm gonna rate it later", "Don't ask me to rate it again!", "Why not! Let's rate it quickly.");
				EtceteraAndroid.askForReview (6, 48, 168, "Have fun with the game?", "Why don't you rate it!");
		}
}
