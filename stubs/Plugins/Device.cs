// Device and service stand-ins: the share sheet (SocialConnector), local notifications
// (Assets.SimpleAndroidNotifications), the clipboard (UniClipboard), screen recording (Everyplay, ScreenRecorder,
// Record), the iOS permission prompt (UnityiOS), the remote log service (RemoteLogger) and Google Play's sign-in,
// leaderboards and achievements (SA.Common.Pattern). Each keeps what a later call reads and logs one line of what
// the device would show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SocialConnector
{
	public static class SocialConnector
	{
		/// <summary>What was last shared: text, image path.</summary>
		public static string lastText, lastImagePath;
		public static void Share(string text) => Share(text, null, null);
		public static void Share(string text, string url, string imagePath)
		{
			lastText = text; lastImagePath = imagePath;
			Debug.Log("[share sheet] " + text + (string.IsNullOrEmpty(url) ? "" : " " + url) + (string.IsNullOrEmpty(imagePath) ? "" : " [" + imagePath + "]"));
		}
	}
}

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Star }

	public static class NotificationManager
	{
		public class Booked { public int id; public DateTime at; public string title; }
		/// <summary>The notifications booked and not cancelled.</summary>
		public static List<Booked> pending = new List<Booked>();
		static int nextId = 1;
		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			var n = new Booked { id = nextId++, at = DateTime.Now + delay, title = title };
			pending.Add(n);
			Debug.Log("[notification] booked in " + delay + ": " + title);
			return n.id;
		}
		public static void CancelAll() { pending.Clear(); Debug.Log("[notification] all cancelled"); }
	}
}

public static class UniClipboard
{
	static string text = "";
	public static void SetText(string value) { text = value ?? ""; Debug.Log("[clipboard] " + text); }
	public static string GetText() => text;
}

public static class Everyplay
{
	public static bool recording;
	public static int recordings;
	public static void StartRecording() { recording = true; Debug.Log("[screen recording] start"); }
	public static void StopRecording() { if (recording) recordings++; recording = false; Debug.Log("[screen recording] stop"); }
	public static void PlayLastRecording() { Debug.Log("[screen recording] play recording " + recordings); }
}

public class ScreenRecorder : MonoBehaviour
{
	public void StartRecording() { Debug.Log("[screen recording] start"); }
}

public class Record : MonoBehaviour
{
	public class Recorder
	{
		public void Save() { Debug.Log("[screen recording] saved"); }
	}
	public Recorder m_Recorder = new Recorder();
	public float m_Progress;
}

public static class UnityiOS
{
	public static bool permissionsRequested;
	public static void RequestPermissions() { permissionsRequested = true; Debug.Log("[device] photo library permission asked"); }
}

public static class RemoteLogger
{
	public static bool enabled;
	/// <summary>The log lines the service received.</summary>
	public static readonly List<string> received = new List<string>();
	public static void Enable() { enabled = true; Debug.Log("[remote log] on"); }
	public static void Disable() { enabled = false; Debug.Log("[remote log] off"); }
	// Debug hands it every line; while enabled it sends them on.
	internal static void Forward(string line) { if (enabled) received.Add(line); }
}

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;
		public static T Instance
		{
			get
			{
				if (instance == null) instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
				return instance;
			}
		}
	}
}

public class GooglePlayConnectionResult { public bool IsSuccess = true; }
public class GP_LeaderboardResult { public bool IsSucceeded = true; }
public class GP_AchievementResult { public bool IsSucceeded = true; }

// sign-in stand-in: Connect succeeds unless the player declines the sign-in dialog
public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	/// <summary>The player's answer to the sign-in dialog (the host sets it); they sign in by default.</summary>
	public static bool declined;
	public bool connected;
	public void Connect()
	{
		connected = !declined;
		Debug.Log(connected ? "[google play] signed in" : "[google play] sign-in declined");
		ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { IsSuccess = connected });
	}
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GP_AchievementResult> ActionAchievementUpdated;
	public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	public readonly List<string> achievements = new List<string>();
	public void SubmitScoreById(string leaderboardId, long score, string tag)
	{
		scores[leaderboardId] = score;
		ActionScoreSubmited?.Invoke(new GP_LeaderboardResult());
	}
	public void UnlockAchievementById(string achievementId)
	{
		if (!achievements.Contains(achievementId)) achievements.Add(achievementId);
		ActionAchievementUpdated?.Invoke(new GP_AchievementResult());
	}
	public void ShowLeaderBoardsUI() => Debug.Log("[google play] leaderboards: " + string.Join(", ", scores));
	public void ShowAchievementsUI() => Debug.Log("[google play] achievements: " + string.Join(", ", achievements));
}
