// Stand-in for the AdMob plugin (Google Mobile Ads banner and interstitial).
using System;
using UnityEngine;

public enum AdMobBanner { SmartBanner }

public enum AdMobLocation { BottomCenter }

public static class AdMob
{
	public static event Action interstitialReceivedAdEvent;

	// The unit id of the banner on screen, null when none is.
	public static string banner;

	static bool loading, ready;
	static float shownUntil;
	static Action closed;

	public static void createBanner(string phoneAdUnitId, string tabletAdUnitId, AdMobBanner type, AdMobLocation location)
	{
		banner = tabletAdUnitId;
	}

	public static void destroyBanner()
	{
		banner = null;
	}

	public static void requestInterstital(string adUnitId, string testDeviceId)
	{
		loading = true;
		// The ad arrives on a later frame; Reset drops frame handlers, so subscribe again each time.
		EngineHost.OnFrame -= Receive;
		EngineHost.OnFrame += Receive;
	}

	static void Receive()
	{
		EngineHost.OnFrame -= Receive;
		if(!loading) return;
		loading = false;
		ready = true;
		if(interstitialReceivedAdEvent != null) interstitialReceivedAdEvent();
	}

	public static bool isInterstitalReady()
	{
		return ready;
	}

	public static void displayInterstital()
	{
		if(!ready) return;
		ready = false;
		Debug.Log("AdMob: interstitial shown");
		Cover(null);
	}

	// As on a device, an ad (this interstitial or an AdColony video) sends the app to the background for the
	// two seconds it is shown; when it closes the app comes back, then onClosed runs.
	internal static void Cover(Action onClosed)
	{
		shownUntil = Time.realtimeSinceStartup + 2f;
		closed = onClosed;
		EngineHost.Broadcast("OnApplicationPause", true);
		EngineHost.OnFrame -= Close;
		EngineHost.OnFrame += Close;
	}

	static void Close()
	{
		if(Time.realtimeSinceStartup < shownUntil) return;
		EngineHost.OnFrame -= Close;
		EngineHost.Broadcast("OnApplicationPause", false);
		if(closed != null) closed();
	}
}
