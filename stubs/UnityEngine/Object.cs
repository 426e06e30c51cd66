// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform, RectTransform,
// Behaviour and MonoBehaviour. The hierarchy, the life cycle and the lookups by name are real; the frame
// loop that drives them is EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;
		readonly int instanceId = nextInstanceId++;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }
		public int GetInstanceID() => instanceId;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : ReferenceEquals(o, null) && destroyed;
		public override int GetHashCode() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object o) => EngineHost.Destroy(o, 0);
		public static void Destroy(Object o, float t) => EngineHost.Destroy(o, t);
		public static void DestroyImmediate(Object o) => EngineHost.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.ownScene = EngineHost.dontDestroyScene;
		}

		internal Object ShallowCopy()
		{
			var c = (Object)MemberwiseClone();
			typeof(Object).GetField("instanceId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, nextInstanceId++);
			return c;
		}

		public static Object Instantiate(Object original) => EngineHost.Instantiate(original, null, null, null, true);
		public static Object Instantiate(Object original, Transform parent) => EngineHost.Instantiate(original, parent, null, null, false);
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => EngineHost.Instantiate(original, parent, null, null, worldPositionStays);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineHost.Instantiate(original, null, position, rotation, true);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => EngineHost.Instantiate(original, parent, position, rotation, true);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type t)
		{
			var found = new List<Object>();
			foreach (var go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components) if (t.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public sealed class GameObject : Object
	{
		internal Transform transformComponent;
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal SceneData ownScene;	// for a root; children belong to their root's scene. null: an asset (prefab)
		public string tag = "Untagged";
		public int layer;
		public HideFlags hideFlags;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, EngineHost.NewObjectScene()) { }
		internal GameObject(string name, SceneData scene)
		{
			this.name = name;
			ownScene = scene;
			transformComponent = new RectTransform();
			transformComponent.gameObjectRef = this;
			components.Add(transformComponent);
			EngineHost.Register(this);
		}
		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (var t in types) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => transformComponent;
		public bool activeSelf => active;
		internal SceneData sceneData => transformComponent.parentTransform != null ? transformComponent.parentTransform.gameObject.sceneData : ownScene;
		internal bool isAsset => sceneData == null;
		public bool activeInHierarchy => !destroyed && active && !isAsset && (transformComponent.parentTransform == null || transformComponent.parentTransform.gameObject.activeInHierarchy);
		public Scene scene => new Scene(sceneData);
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			EngineHost.Reconcile(this);
		}

		public bool CompareTag(string t) => tag == t;

		public Component GetComponent(Type t)
		{
			var c = TryGetComponent(t);
			if (c != null || t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t)) return c;
			// scene and prefab content that is not shipped: the object carries what a script asks of it
			return EngineHost.AddLookedUpComponent(this, t);
		}
		internal Component TryGetComponent(Type t)
		{
			foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			void Walk(GameObject go)
			{
				if (!includeInactive && !go.activeInHierarchy) return;
				list.AddRange(go.GetComponents<T>());
				foreach (var child in go.transformComponent.children.ToArray()) Walk(child.gameObject);
			}
			Walk(this);
			return list.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.GetComponents<T>()) return c;
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => EngineHost.AddComponent(this, t);

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) EngineHost.CallByName(mb, methodName, value, value != null);
		}
		public void BroadcastMessage(string methodName, object value = null)
		{
			foreach (var mb in GetComponentsInChildren<MonoBehaviour>(true)) EngineHost.CallByName(mb, methodName, value, value != null);
		}

		public static GameObject Find(string name)
		{
			var found = EngineHost.FindByName(name);
			if (found != null) return found;
			// scene content that is not shipped: a blank object of that name
			var path = name.TrimStart('/').Split('/');
			var root = new GameObject(path[0]);
			return path.Length == 1 ? root : root.transform.Find(string.Join("/", path.Skip(1))).gameObject;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;
		public GameObject gameObject => gameObjectRef;
		public Transform transform => gameObjectRef?.transform;
		public override string name { get => gameObjectRef?.name; set => gameObjectRef.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value = null) => gameObject.BroadcastMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) EngineHost.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;
		public bool useGUILayout { get; set; }

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = EngineHost.CallByName(this, methodName, value, value != null) as IEnumerator;
			return routine == null ? null : EngineHost.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
		public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => EngineHost.Invoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.Invoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
		public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
