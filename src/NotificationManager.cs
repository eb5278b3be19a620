using UnityEngine;
using System;

/// <summary>
/// Return rewards. Each menu start, an absence at least as long as one of the notification delays
/// adds the longest such delay's reward to the coins once, and it is shown until dismissed. Then
/// the five return notifications are scheduled again from now, replacing the earlier ones.
/// </summary>
public class NotificationManager : MonoBehaviour
{
	private static readonly int[] delays = {Constants.NotificationDelayOneDay, Constants.NotificationDelayThreeDays, Constants.NotificationDelayOneWeek, Constants.NotificationDelayTwoWeeks, Constants.NotificationDelayOneMonth};
	private static readonly int[] rewards = {Constants.NotificationOneDayReward, Constants.NotificationThreeDaysReward, Constants.NotificationOneWeekReward, Constants.NotificationTwoWeeksReward, Constants.NotificationOneMonthReward};
	private static readonly string[] ids = {Strings.NotificationOneDayID, Strings.NotificationThreeDaysID, Strings.NotificationOneWeekID, Strings.NotificationTwoWeeksID, Strings.NotificationOneMonthID};

	private GUISkin skin;

	public static void Init(GUISkin skin)
	{
		// Seconds since 1970 on the machine's clock.
		int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

		if(PlayerPrefs.HasKey(Strings.PKeyLastNotification))
		{
			int away = now - PlayerPrefs.GetInt(Strings.PKeyLastNotification);

			for(int i = delays.Length - 1; i >= 0; i--)
			{
				if(away >= delays[i])
				{
					PlayerPrefs.SetInt(Strings.PKeyCoins, PlayerPrefs.GetInt(Strings.PKeyCoins, Constants.StartingCoins) + rewards[i]);
					PlayerPrefs.SetInt(Strings.PKeyCoinToGive, rewards[i]);
					break;
				}
			}
		}

		PlayerPrefs.SetInt(Strings.PKeyLastNotification, now);

		foreach(string id in PlayerPrefs.GetString(Strings.PKeyNotificationID).Split(','))
		{
			if(id != "") EtceteraAndroid.cancelNotification(int.Parse(id));
		}

		string newIds = "";

		for(int i = 0; i < delays.Length; i++)
		{
			string title = Strings.NotificationTitles[UnityEngine.Random.Range(0, Strings.NotificationTitles.Length)];

			newIds += (i > 0 ? "," : "") + EtceteraAndroid.scheduleNotification(delays[i], title, rewards[i] + " coins are waiting for you!", title, ids[i]);
		}

		PlayerPrefs.SetString(Strings.PKeyNotificationID, newIds);

		// The reward stays in CoinToGive until the player has seen it.
		if(PlayerPrefs.GetInt(Strings.PKeyCoinToGive) > 0)
		{
			new GameObject("NotificationManager").AddComponent<NotificationManager>().skin = skin;
		}
	}

	void OnGUI()
	{
		GUI.skin = skin;

		float gridWidth = Screen.width * 0.025f;
		float gridHeight = Screen.height * 0.05f;

		GUI.Box(new Rect(gridWidth * 10.0f, gridHeight * 5.0f, gridWidth * 20.0f, gridHeight * 10.0f), "WELCOME BACK!");
		GUI.Label(new Rect(gridWidth * 12.0f, gridHeight * 8.0f, gridWidth * 16.0f, gridHeight * 2.0f), "+" + PlayerPrefs.GetInt(Strings.PKeyCoinToGive) + " COINS");

		if(GUI.Button(new Rect(gridWidth * 15.0f, gridHeight * 12.0f, gridWidth * 10.0f, gridHeight * 2.0f), "OK"))
		{
			PlayerPrefs.SetInt(Strings.PKeyCoinToGive, 0);
			Destroy(gameObject);
		}
	}
}
