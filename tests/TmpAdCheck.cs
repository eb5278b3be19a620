using UnityEngine;
using Xunit;
public class TmpAdCheck
{
	[Fact]
	public void Ad()
	{
		Harness.Start("menu");
		int got = 0;
		AdMob.interstitialReceivedAdEvent += () => got++;
		Utility.RequestAdmobInterstitial();
		Assert.False(AdMob.isInterstitalReady());
		Harness.Run(0.1f);
		Assert.Equal(1, got);
		Assert.False(AdMob.isInterstitalReady()); // MenuManager's handler displayed it
		Harness.Restart();
		Utility.RequestAdmobInterstitial();
		Harness.Run(0.1f);
		Assert.Equal(2, got);
		int r = 0; AdColony.OnV4VCResult = (s, z, a) => r = a;
		Utility.ShowAdColonyRewardAd();
		Assert.Equal(Constants.AdReward, r);
	}
}
