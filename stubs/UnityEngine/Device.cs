// Stand-ins for device services the game calls: Unity Analytics (logs each event) and the
// ARKit plugin's session (UnityEngine.XR.iOS), which keeps whether it runs.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
		{
			Debug.Log("[analytics] " + name + " " + string.Join(", ", data ?? new Dictionary<string, object>()));
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.XR.iOS
{
	[System.Flags]
	public enum UnityARSessionRunOption { ARSessionRunOptionResetTracking = 1, ARSessionRunOptionRemoveExistingAnchors = 2 }
	public enum UnityARAlignment { UnityARAlignmentGravity, UnityARAlignmentGravityAndHeading, UnityARAlignmentCamera }
	[System.Flags]
	public enum UnityARPlaneDetection { None = 0, Horizontal = 1 }
	public class UnityARCameraManager : MonoBehaviour { }
	public class UnityARSessionNativeInterface
	{
		static UnityARSessionNativeInterface session;
		/// <summary>Whether the AR session runs.</summary>
		public bool running;
		public static UnityARSessionNativeInterface GetARSessionNativeInterface() => session ??= new UnityARSessionNativeInterface();
		public void Run() { running = true; Debug.Log("[device] AR session runs"); }
		public void Pause() { running = false; Debug.Log("[device] AR session paused"); }
	}
}
