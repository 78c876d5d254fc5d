// Stand-ins for the project's small service wrappers: PushNotificationManager (push notifications),
// AmazonS3 (the stats upload), RateMeManager (the store's rating page), ImageDownloader (a friend's
// picture: a blank placeholder texture named after its URL, nothing downloaded), LocalNotificationManager
// (the device's local notifications: printed). Nothing leaves the machine; each says what it would have
// done. NextFrame runs a stand-in's answer on the next frame, as a remote service's answer comes.
using System;
using System.Collections;
using UnityEngine;

public class NextFrame
{
	public static void Answer(Action answer)
	{
		Coroutiner.StartCoroutine(Later(answer));
	}

	static IEnumerator Later(Action answer)
	{
		yield return null;
		answer();
	}
}

public class PushNotificationManager
{
	public static void Register()
	{
	}
}

public class AmazonS3
{
	public static IEnumerator PostGameStats(string data)
	{
		Util.Log("[Stats upload] " + data.Length + " characters not sent: no upload service");
		yield break;
	}
}

public class RateMeManager
{
	public static void ShowRateUs()
	{
		Util.Log("[Rate us] the store's rating page would open");
	}
}

public class ImageDownloader : MonoBehaviour
{
	public void ShowImageFromURL(string url)
	{
		UITexture picture = GetComponent<UITexture>();
		if (picture == null)
			return;
		picture.mainTexture = new Texture2D();
		picture.mainTexture.name = url;
	}
}

public class LocalNotificationManager
{
	public enum NotificationType
	{
		UnlockNotification
	}

	public static void ScheduleNotification(string message, DateTime fireDate, NotificationType type)
	{
		Util.Log("[Notification] " + type + " at " + fireDate.ToString("yyyy-MM-dd HH:mm:ss") + ": " + message);
	}

	public static void CancelNotification(string name, NotificationType type)
	{
		Util.Log("[Notification] " + type + " cancelled");
	}
}
