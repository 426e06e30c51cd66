// Stand-in for UnityEngine.SceneManagement: scenes are not shipped, so a loaded scene is one root object named
// after it carrying the game's MonoBehaviour of that name (see EngineHost.BuildScene), plus a main camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal Action activate;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
		internal void Complete() { isDone = true; progress = 1; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name => data?.name;
		public bool isLoaded => data != null && data.isLoaded;
		public override bool Equals(object o) => o is Scene s && s.data == data;
		public override int GetHashCode() => data?.handle ?? 0;
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;
		static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

		public static Scene GetActiveScene() => new Scene(EngineHost.activeScene);
		public static Scene GetSceneByName(string name) => new Scene(EngineHost.loadedScenes.FirstOrDefault(s => s.name == name));

		public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
		public static void LoadScene(string name, LoadSceneMode mode) => EngineHost.AtEndOfFrame(() => Load(name, mode));

		public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			op.activate = () => Load(name, mode);
			pending.Add(op);
			return op;
		}

		/// <summary>
		/// Always returns true, even for a name no loaded scene has; the unload itself waits for
		/// the end of the frame.
		/// </summary>
		[Obsolete] public static bool UnloadScene(string name) { EngineHost.AtEndOfFrame(() => Unload(name)); return true; }

		// The loading part takes one frame; the scene is activated in a later frame once allowed.
		internal static void ProgressAsyncLoads()
		{
			foreach (var op in pending.ToArray())
			{
				if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
				if (!op.allowSceneActivation) continue;
				pending.Remove(op);
				EngineHost.Guard(op.activate);
				op.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var s in EngineHost.loadedScenes.ToArray())
				{
					EngineHost.UnloadSceneObjects(s);
					EngineHost.Guard(() => sceneUnloaded?.Invoke(new Scene(s)));
				}
			var old = EngineHost.activeScene;
			SceneData data = null;
			if (mode == LoadSceneMode.Single)
			{
				// objects the scene's scripts make in their Awake belong to the new scene
				data = EngineHost.BuildScene(name, true);
				EngineHost.Guard(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(data)));
			}
			else data = EngineHost.BuildScene(name, false);
			EngineHost.Guard(() => sceneLoaded?.Invoke(new Scene(data), mode));
		}

		static void Unload(string name)
		{
			var s = EngineHost.loadedScenes.FirstOrDefault(x => x.name == name);
			if (s == null) return;
			EngineHost.UnloadSceneObjects(s);
			if (EngineHost.activeScene == s) EngineHost.activeScene = EngineHost.loadedScenes.FirstOrDefault() ?? new SceneData("Untitled");
			EngineHost.Guard(() => sceneUnloaded?.Invoke(new Scene(s)));
		}

		internal static void Reset() { pending.Clear(); sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
	}
}
