// Stand-in for the Etcetera Android plugin: the rating prompt and the device's local notifications.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
	public int id;
	public System.DateTime time;
	public string title, subtitle, tickerText, extraData;
}

public static class EtceteraAndroid
{
	// The notifications the device holds, waiting to be shown.
	public static List<LocalNotification> notifications = new List<LocalNotification>();

	static int lastId;
	static string[] reviewButtons;

	public static void askForReviewSetButtonTitles(string remindLater, string dontAsk, string rate)
	{
		reviewButtons = new string[] { remindLater, dontAsk, rate };
	}

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message)
	{
		// The launch and hour thresholds are ignored, so every call logs the prompt, whereas the
		// plugin waits for them.
		Debug.Log("Rating prompt: " + title + " " + message + " [" + string.Join("] [", reviewButtons) + "]");
	}

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		LocalNotification n = new LocalNotification();
		n.id = ++lastId;
		n.time = System.DateTime.Now.AddSeconds(secondsFromNow);
		n.title = title;
		n.subtitle = subtitle;
		n.tickerText = tickerText;
		n.extraData = extraData;
		notifications.Add(n);
		return n.id;
	}

	public static void cancelNotification(int notificationId)
	{
		notifications.RemoveAll(n => n.id == notificationId);
	}
}
