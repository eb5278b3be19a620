// Stand-in for the Heyzap ads plugin.
using UnityEngine;

public static class HeyzapAds
{
	public const int FLAG_NO_OPTIONS = 0;

	public static void start(string publisherId, int options)
	{
		Debug.Log("Heyzap: started " + publisherId);
	}
}

public static class HZInterstitialAd
{
	public static void show()
	{
		// Only logs; no ad appears.
		Debug.Log("Heyzap: interstitial shown");
	}
}
