// Stand-in for the AdColony video ads plugin (plain video and rewarded V4VC zones).
using System;
using UnityEngine;

public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool ad_shown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	static string[] zones = new string[0];

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		zones = zoneIds;
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		// A configured zone always counts as available here, while the real plugin also needs a
		// video to have loaded.
		return Array.IndexOf(zones, zoneId) >= 0;
	}

	public static bool ShowVideoAd(string zoneId)
	{
		if(!IsVideoAvailable(zoneId)) return false;
		Debug.Log("AdColony: video " + zoneId);
		AdMob.Cover(() => { if(OnVideoFinished != null) OnVideoFinished(true); });
		return true;
	}

	public static bool ShowV4VC(bool popup, string zoneId)
	{
		if(!IsVideoAvailable(zoneId)) return false;
		Debug.Log("AdColony: rewarded video " + zoneId);
		AdMob.Cover(() => { if(OnV4VCResult != null) OnV4VCResult(true, zoneId, Constants.AdReward); });
		return true;
	}
}
