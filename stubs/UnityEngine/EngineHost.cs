// Stand-in for the Unity player itself: the frame loop, the MonoBehaviour life cycle, coroutines, Invoke,
// SendMessage, Destroy, Instantiate, scene loading and the filling of Inspector references.
// The example and the tests drive the game through this one class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal class SceneData
	{
		static int nextHandle = 1;
		public readonly int handle = nextHandle++;
		public string name;
		public bool isLoaded = true;
		public SceneData(string name) { this.name = name; }
	}

	public static class EngineHost
	{
		internal static readonly SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");
		internal static SceneData activeScene = new SceneData("Untitled");
		internal static readonly List<SceneData> loadedScenes = new List<SceneData> { activeScene };
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
		static readonly List<Action> endOfFrameActions = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static int suspendLifecycle;
		static bool inFrame;

		/// <summary>Exceptions that game code threw, as Unity's console shows them.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Every line the game logged.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Whether log lines are written to the console.</summary>
		public static bool Echo = true;

		class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; }

		/// <summary>Loads the first scene, as the player does at start.</summary>
		public static void Start(string sceneName) => SceneManager.LoadScene(sceneName);

		/// <summary>Runs frames until that much simulated time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			var end = Time.unscaledTimeAsDouble + seconds - 1e-6;
			do RunFrame(); while (Time.unscaledTimeAsDouble < end);
		}

		/// <summary>What the OS sends when the app goes to the background (true) and comes back (false). It comes
		/// between frames, so a scene load asked for in OnApplicationPause happens at the end of the next frame.</summary>
		public static void Pause(bool paused)
		{
			var was = inFrame;
			inFrame = true;
			try { foreach (var mb in LiveBehaviours()) if (!mb.destroyed) CallByName(mb, "OnApplicationPause", paused, true); }
			finally { inFrame = was; }
		}

		public static void RunFrame()
		{
			inFrame = true;
			try
			{
				// Each frame advances a fixed 1/targetFrameRate seconds, or 1/30 (about 0.0333 s)
				// when no rate is set, unlike the player, which measures the real time a frame
				// took.
				var dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
				Time.frameCount++;
				Time.unscaledTimeAsDouble += dt;
				Time.deltaTime = dt * Time.timeScale;
				Time.timeAsDouble += dt * Time.timeScale;

				// No FixedUpdate, OnGUI or physics step runs in this loop, unlike the player,
				// which calls FixedUpdate on its fixed timestep and OnGUI for GUI events.
				var behaviours = LiveBehaviours();
				foreach (var mb in behaviours)
					if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
				foreach (var mb in behaviours)
					if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");
				foreach (var inv in invokes.ToArray())
				{
					if (Time.timeAsDouble < inv.at - 1e-6) continue;
					if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
					if (!inv.owner.destroyed) CallByName(inv.owner, inv.method, null, false);
				}
				ResumeCoroutines(false);
				foreach (var mb in behaviours)
					if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate");
				ResumeCoroutines(true);
				EndOfFrame();
			}
			finally { inFrame = false; }
		}

		static void EndOfFrame()
		{
			foreach (var d in destroyQueue.ToArray())
				if (d.at <= Time.timeAsDouble) { destroyQueue.Remove(d); DestroyNow(d.obj); }
			while (endOfFrameActions.Count > 0)
			{
				var a = endOfFrameActions[0];
				endOfFrameActions.RemoveAt(0);
				Guard(a);
			}
			SceneManager.ProgressAsyncLoads();
		}

		// Runs at the end of the frame, or at once when no frame is running (a call from the host).
		internal static void AtEndOfFrame(Action a) { if (inFrame) endOfFrameActions.Add(a); else a(); }

		/// <summary>Forgets every object, scene and pending call, for a test that starts anew.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) go.destroyed = true;
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); endOfFrameActions.Clear();
			loadedScenes.Clear();
			activeScene = new SceneData("Untitled");
			loadedScenes.Add(activeScene);
			Exceptions.Clear(); Log.Clear();
			Time.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			I2.Loc.LocalizationManager.Reset();
			ResetStatics();
		}

		// A new process: the static state of the game's own classes and of the plugins starts over, from the
		// values their type initializers gave (taken the first time).
		static Dictionary<FieldInfo, object> initialStatics;
		static void ResetStatics()
		{
			if (initialStatics != null)
			{
				// a collection starts over as a fresh copy of what it first held
				foreach (var f in initialStatics)
					f.Key.SetValue(null, (f.Value is IList && !(f.Value is Array)) || f.Value is IDictionary ? CopyCollection((ICollection)f.Value) : f.Value);
				return;
			}
			var stubs = typeof(EngineHost).Assembly;
			var types = GameTypes()
				.Concat(stubs.GetTypes().Where(t => t.Namespace != "UnityEngine" && t.Namespace != "UnityEngine.SceneManagement"))
				.Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<"))
				.ToList();
			types.AddRange(types.Select(t => t.BaseType).Where(b => b != null && b.IsConstructedGenericType && !b.ContainsGenericParameters).ToList());
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (var t in types.Distinct())
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = (f.GetValue(null) is IList && !(f.GetValue(null) is Array)) || f.GetValue(null) is IDictionary ? CopyCollection((ICollection)f.GetValue(null)) : f.GetValue(null);
		}

		static object CopyCollection(ICollection c)
		{
			var copy = Activator.CreateInstance(c.GetType());
			if (copy is IDictionary d) foreach (DictionaryEntry e in (IDictionary)c) d[e.Key] = e.Value;
			else if (copy is IList l) foreach (var e in c) l.Add(e);
			return copy;
		}

		/// <summary>Runs game code as the player does: an exception is logged, as Unity's console shows it.</summary>
		public static void Guard(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		#region objects
		internal static void Register(GameObject go) => objects.Add(go);
		internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed && !o.isAsset && o.sceneData.isLoaded).ToArray();
		internal static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
				if (!go.destroyed && !go.isAsset)
					foreach (var c in go.components) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			return list;
		}
		internal static SceneData NewObjectScene() => activeScene;
		/// <summary>The root objects of the loaded scenes, those kept across loads included.</summary>
		public static GameObject[] RootObjects() => LiveObjects().Where(o => o.transform.parent == null).ToArray();

		internal static GameObject FindByName(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var root in LiveObjects().Where(o => o.transform.parent == null && o.name == parts[0] && o.activeInHierarchy))
				{
					var t = root.transform.FindExisting(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return LiveObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		internal static Component AddComponent(GameObject go, Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
			var c = (Component)Activator.CreateInstance(t, true);
			c.gameObjectRef = go;
			go.components.Add(c);
			Reconcile(go, false);
			return c;
		}

		internal static Component AddLookedUpComponent(GameObject go, Type t)
		{
			suspendLifecycle++;
			Component c;
			try
			{
				c = AddComponent(go, t);
				if (IsGameType(t)) FillReferences(c, go.transform);
			}
			finally { suspendLifecycle--; }
			Reconcile(go, false);
			return c;
		}

		/// <summary>Brings each MonoBehaviour of the subtree to the state its object's activity asks for:
		/// Awake the first time it is active, OnEnable / OnDisable as it becomes active or not.</summary>
		internal static void Reconcile(GameObject go, bool children = true)
		{
			if (suspendLifecycle > 0 || go.destroyed) return;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				bool active = go.activeInHierarchy;
				if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
				bool enable = go.activeInHierarchy && mb.enabled && !mb.destroyed;
				if (enable && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
				else if (!enable && mb.enableCalled)
				{
					mb.enableCalled = false;
					Call(mb, "OnDisable");
					if (!go.activeInHierarchy) StopCoroutines(mb, co => true);
				}
			}
			if (children) foreach (var t in go.transform.children.ToArray()) Reconcile(t.gameObject);
		}
		internal static void EnabledChanged(MonoBehaviour mb) => Reconcile(mb.gameObject, false);

		internal static void Destroy(Object o, float t)
		{
			if (ReferenceEquals(o, null)) return;
			destroyQueue.Add((o, Time.timeAsDouble + t));
		}

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform here destroys its whole GameObject, unlike Unity, which
			// refuses to destroy a Transform and logs an error.
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray()) DestroyComponent(c);
				go.transform.parentTransform?.children.Remove(go.transform);
				go.destroyed = true;
				go.transform.destroyed = true;
				objects.Remove(go);
			}
			else if (o is Transform tr) DestroyNow(tr.gameObject);
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && !mb.destroyed)
			{
				if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
				if (mb.awoken) Call(mb, "OnDestroy");
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
			}
			if (!(c is Transform)) c.destroyed = true;
		}
		#endregion

		#region calls by name
		static MethodInfo[] Methods(Type type, string name)
		{
			lock (methodCache)
			{
				if (methodCache.TryGetValue((type, name), out var found)) return found;
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				return methodCache[(type, name)] = list.ToArray();
			}
		}

		static void Call(MonoBehaviour mb, string name)
		{
			var m = Methods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return;
			Guard(() =>
			{
				var r = m.Invoke(mb, null);
				// A Start or Awake that is an iterator runs as a coroutine here. Unity does this
				// for Start but does not run Awake as a coroutine.
				if (r is IEnumerator e && (name == "Start" || name == "Awake")) StartCoroutine(mb, e);
			});
		}

		/// <summary>Calls a method of a MonoBehaviour by name, as SendMessage, Invoke and iTween do; a missing receiver does nothing.</summary>
		public static object CallByName(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			var methods = Methods(mb.GetType(), name);
			var m = (hasValue ? methods.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(value))) : null)
				?? methods.FirstOrDefault(x => x.GetParameters().Length == 0)
				?? methods.FirstOrDefault(x => x.GetParameters().Length == 1);
			// A missing receiver gives null here without a word, unlike Unity's SendMessage, which
			// by default logs an error when nothing receives the message.
			if (m == null) return null;
			object result = null;
			var args = m.GetParameters().Length == 0 ? null : new[] { ConvertArg(value, m.GetParameters()[0].ParameterType) };
			Guard(() => result = m.Invoke(mb, args));
			return result;
		}

		static object ConvertArg(object value, Type t)
		{
			if (value == null || t.IsInstanceOfType(value)) return value;
			try { return Convert.ChangeType(value, t); } catch { return value; }
		}
		#endregion

		#region coroutines and invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.ToArray())
				if (co.owner == (object)owner && which(co)) { co.done = true; coroutines.Remove(co); }
		}

		static void Step(Coroutine co)
		{
			co.wait = null;
			try
			{
				while (co.stack.Count > 0)
				{
					var top = co.stack.Peek();
					if (!top.MoveNext()) { co.stack.Pop(); continue; }
					var y = top.Current;
					if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
					co.wait = y;
					co.waitFrame = Time.frameCount;
					if (y is WaitForSeconds w) co.resumeAt = Time.timeAsDouble + w.seconds;
					return;
				}
			}
			catch (Exception e) { Debug.LogException(e); }
			co.done = true;
			coroutines.Remove(co);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed || !coroutines.Contains(co)) continue;
				var w = co.wait;
				if ((w is WaitForEndOfFrame) != endOfFrame) continue;
				bool ready;
				switch (w)
				{
					case null: ready = Time.frameCount > co.waitFrame; break;
					case WaitForEndOfFrame _: ready = true; break;
					case WaitForSeconds _: ready = Time.timeAsDouble >= co.resumeAt - 1e-6; break;
					case Coroutine other: ready = other.done; break;
					case AsyncOperation op: ready = op.isDone; break;
					case CustomYieldInstruction c: ready = !c.keepWaiting; break;
					default: ready = Time.frameCount > co.waitFrame; break;
				}
				if (ready) Step(co);
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) =>
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.timeAsDouble + time, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour owner, string method) =>
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		#endregion

		#region instantiate
		internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var source = original as GameObject ?? ((Component)original).gameObject;
			suspendLifecycle++;
			GameObject clone;
			try
			{
				clone = CloneHierarchy(source);
				clone.name = source.name + "(Clone)";
				clone.ownScene = activeScene;
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays && parent != null && !position.HasValue ? worldPositionStays : false);
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			}
			finally { suspendLifecycle--; }
			Reconcile(clone);
			if (original is GameObject) return clone;
			var index = source.components.IndexOf((Component)original);
			return clone.components[index];
		}

		// Copies a hierarchy with its components as an asset (no life cycle yet); references inside it point
		// to the copies, as Unity's Instantiate does.
		internal static GameObject CloneHierarchy(GameObject source)
		{
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(source, map);
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
			return clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, (SceneData)null) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = go;
			var tr = (Transform)source.transform.ShallowCopy();
			tr.gameObjectRef = go;
			tr.parentTransform = null;
			tr.children = new List<Transform>();
			go.components[0] = go.transformComponent = tr;
			map[source.transform] = tr;
			foreach (var c in source.components.Skip(1))
			{
				if (c.destroyed) continue;
				Component copy;
				if (IsGameType(c.GetType()))
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					foreach (var f in SerializedFields(c.GetType())) f.SetValue(copy, f.GetValue(c));
				}
				else copy = (Component)c.ShallowCopy();
				copy.gameObjectRef = go;
				if (copy is MonoBehaviour mb) { mb.awoken = mb.started = mb.enableCalled = false; }
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform.children.ToArray())
			{
				if (child.gameObject.destroyed) continue;
				var cc = CloneTree(child.gameObject, map);
				cc.transform.parentTransform = tr;
				tr.children.Add(cc.transform);
			}
			return go;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var v = f.GetValue(c);
					if (v == null) continue;
					// Any UnityEvent field gets a fresh, empty event here, so listeners wired in
					// the Inspector are not copied to the clone, unlike Unity's Instantiate, which
					// copies them.
					if (v is Object o) { if (map.TryGetValue(o, out var m)) f.SetValue(c, m); }
					else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
					else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						var copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m2)) copy.SetValue(m2, i);
						f.SetValue(c, copy);
					}
					else if (v is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						var copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var m3) ? m3 : e);
						f.SetValue(c, copy);
					}
					else if (v is IDictionary dict && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
					{
						// the clone's own table (an Animator's parameters), not the original's
						var copy = (IDictionary)Activator.CreateInstance(f.FieldType);
						foreach (DictionaryEntry e in dict) copy.Add(e.Key, e.Value);
						f.SetValue(c, copy);
					}
				}
		}
		#endregion

		#region scenes
		internal static bool IsGameType(Type t) => t.Assembly != typeof(EngineHost).Assembly;

		// the types of the game's assemblies, which lie beside the host's
		static Type[] allGameTypes;
		static Type[] GameTypes()
		{
			if (allGameTypes != null) return allGameTypes;
			foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
				try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch { }
			var stubs = typeof(EngineHost).Assembly;
			return allGameTypes = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a != stubs && !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
				.Select(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.Where(ts => ts.Any(t => typeof(MonoBehaviour).IsAssignableFrom(t)))
				.SelectMany(ts => ts).ToArray();
		}

		internal static Type FindGameType(string name) => GameTypes().FirstOrDefault(x => x.Name == name && typeof(MonoBehaviour).IsAssignableFrom(x));

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly)
						yield return f;
		}

		// The scene as the designer left it, for what is not shipped: each null reference of the script gets a blank
		// object named after its field, a reference to one of the game's own components gets its existing instance.
		internal static void FillReferences(Component script, Transform parent)
		{
			foreach (var f in SerializedFields(script.GetType()))
			{
				var ft = f.FieldType;
				if (f.GetValue(script) != null && !(f.GetValue(script) is Object o && !o)) continue;
				object value = null;
				if (ft == typeof(string)) value = "";
				else if (ft == typeof(GameObject)) value = BlankChild(f.Name, parent);
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					if (IsGameType(ft))
						value = Object.FindObjectsOfType(ft).FirstOrDefault() ?? (objects.SelectMany(g => g.components).FirstOrDefault(c => ft.IsInstanceOfType(c) && !c.destroyed))
							?? BlankChild(f.Name, parent).GetComponent(ft);
					else if (!ft.IsAbstract) value = BlankChild(f.Name, parent).GetComponent(ft);
				}
				else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract) value = Activator.CreateInstance(ft, true);
				else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
				else if (ft.IsClass && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(ft)) value = Activator.CreateInstance(ft);
				if (value is Object named && !(value is Component)) named.name = f.Name;
				if (value != null) f.SetValue(script, value);
			}
		}

		static GameObject BlankChild(string name, Transform parent)
		{
			var go = new GameObject(name, (SceneData)null);
			go.transform.Attach(parent, false);
			return go;
		}

		// The Inspector's wiring of an event ("Dropdown.onValueChanged") of the object's component to a method of the
		// scene's script; a parameter of the event's type takes its value (a dynamic string), any other the object's own
		// component of its type, as the designer set it.
		static void Wire(GameObject target, string ev, MonoBehaviour script, string methodName)
		{
			var dot = ev.LastIndexOf('.');
			var type = typeof(EngineHost).Assembly.GetTypes().First(x => x.Name == ev.Substring(0, dot) && typeof(Component).IsAssignableFrom(x));
			var component = target.GetComponent(type);
			var unityEvent = (Events.UnityEventBase)type.GetField(ev.Substring(dot + 1)).GetValue(component);
			var method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var ps = method.GetParameters();
			unityEvent.persistentCalls.Add(arg => method.Invoke(script, ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsInstanceOfType(arg) ? arg : target.GetComponent(ps[0].ParameterType) }));
		}

		internal static SceneData BuildScene(string name, bool makeActive)
		{
			var scene = new SceneData(name);
			loadedScenes.Add(scene);
			if (makeActive || loadedScenes.Count == 1) activeScene = scene;
			var type = FindGameType(name);
			if (type == null) return scene;
			suspendLifecycle++;
			try
			{
				var root = new GameObject(name, scene);
				var script = (MonoBehaviour)AddComponent(root, type);
				FillReferences(script, root.transform);
				var start = Resources.LoadSceneStart(name);
				bool cameraTagged = false;
				// a field of the scene's script, or else a path from the scene's root
				GameObject Lookup(string name) => type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(script) switch
				{
					GameObject g => g,
					Component c => c.gameObject,
					_ => root.transform.Find(name).gameObject,
				};
				Vector3 Vector(JsonElement v) => new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
				if (start != null)
					foreach (var entry in start.RootElement.EnumerateObject())
					{
						var target = Lookup(entry.Name);
						foreach (var p in entry.Value.EnumerateObject())
						{
							if (p.Name == "active") target.active = p.Value.GetBoolean();
							else if (p.Name == "name") target.name = p.Value.GetString();
							else if (p.Name == "tag") { target.tag = p.Value.GetString(); cameraTagged |= target.tag == "MainCamera"; }
							else if (p.Name == "layer") target.layer = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : LayerMask.NameToLayer(p.Value.GetString());
							else if (p.Name == "parent") target.transform.Attach(Lookup(p.Value.GetString()).transform, false);
							else if (p.Name == "position") target.transform.localPosition = Vector(p.Value);
							else if (p.Name == "eulerAngles") target.transform.localEulerAngles = Vector(p.Value);
							else if (p.Name == "components") foreach (var c in p.Value.EnumerateArray()) Prefab.AddComponent(target, c);
							else if (p.Name == "events") foreach (var e in p.Value.EnumerateObject()) Wire(target, e.Name, script, e.Value.GetString());
						}
					}
				if (!cameraTagged)
				{
					// A camera tagged MainCamera is added when the scene's data tags none, unlike
					// Unity, whose scenes hold only the cameras they were saved with.
					var cam = new GameObject("Main Camera", scene) { tag = "MainCamera" };
					cam.AddComponent<Camera>();
					cam.transform.position = new Vector3(0, 1, -10);
				}
			}
			finally { suspendLifecycle--; }
			foreach (var go in objects.Where(o => !o.destroyed && o.ownScene == scene && o.transform.parent == null).ToArray())
			{
				Reconcile(go);
			}
			return scene;
		}

		internal static void UnloadSceneObjects(SceneData scene)
		{
			foreach (var go in objects.Where(o => !o.destroyed && o.ownScene == scene && o.transform.parent == null).ToArray()) DestroyNow(go);
			scene.isLoaded = false;
			loadedScenes.Remove(scene);
		}
		#endregion
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal double resumeAt;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	// simulated time, kept in double precision as Unity keeps it
	public static class Time
	{
		public static double timeAsDouble { get; internal set; }
		public static double unscaledTimeAsDouble { get; internal set; }
		public static float time => (float)timeAsDouble;
		public static float deltaTime { get; internal set; } = 1f / 30;
		/// <summary>
		/// realtimeSinceStartup follows the simulated unscaled clock that RunFrame advances, not
		/// the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup => (float)unscaledTimeAsDouble;
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
		internal static void Reset() { timeAsDouble = unscaledTimeAsDouble = 0; frameCount = 0; timeScale = 1; }
	}
}
