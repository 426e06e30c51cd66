// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform, RectTransform,
// Behaviour and MonoBehaviour. The hierarchy, the life cycle and the lookups by name are real; the frame
// loop that drives them is EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;
		readonly int instanceId = nextInstanceId++;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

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
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			// A child's whole root moves to the persistent scene here, where Unity acts only on
			// root objects and only warns for a child.
			if (go != null) go.transform.root.gameObject.ownScene = EngineHost.dontDestroyScene;
		}

		internal Object ShallowCopy()
		{
			var c = (Object)MemberwiseClone();
			typeof(Object).GetField("instanceId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, nextInstanceId++);
			return c;
		}

		public static Object Instantiate(Object original) => EngineHost.Instantiate(original, null, null, null, true);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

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

	public enum SendMessageOptions { DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal Transform transformComponent;
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal SceneData ownScene;	// for a root; children belong to their root's scene. null: an asset (prefab)
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, EngineHost.NewObjectScene()) { }
		internal GameObject(string name, SceneData scene)
		{
			this.name = name;
			ownScene = scene;
			// Every object gets a RectTransform in this stub, while Unity gives a plain Transform
			// to objects made this way.
			transformComponent = new RectTransform();
			transformComponent.gameObjectRef = this;
			components.Add(transformComponent);
			EngineHost.Register(this);
		}

		public GameObject gameObject => this;
		public Transform transform => transformComponent;
		public bool activeSelf => active;
		internal SceneData sceneData => transformComponent.parentTransform != null ? transformComponent.parentTransform.gameObject.sceneData : ownScene;
		internal bool isAsset => sceneData == null;
		public bool activeInHierarchy => !destroyed && active && !isAsset && (transformComponent.parentTransform == null || transformComponent.parentTransform.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			EngineHost.Reconcile(this);
		}

		public Component GetComponent(Type t)
		{
			var c = TryGetComponent(t);
			// A missing concrete component type is added and returned in this stub, where Unity's
			// GetComponent returns null.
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

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => EngineHost.AddComponent(this, t);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) EngineHost.CallByName(mb, methodName, value, value != null);
		}

		public static GameObject Find(string name)
		{
			var found = EngineHost.FindByName(name);
			// When no object has the name, this stub makes a new one, where Unity's
			// GameObject.Find returns null.
			if (found != null) return found;
			// scene content that is not shipped: a blank object of that name
			var path = name.TrimStart('/').Split('/');
			var root = new GameObject(path[0]);
			return path.Length == 1 ? root : root.transform.Find(string.Join("/", path.Skip(1))).gameObject;
		}

	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;
		public GameObject gameObject => gameObjectRef;
		public Transform transform => gameObjectRef?.transform;
		public override string name { get => gameObjectRef?.name; set => gameObjectRef.name = value; }
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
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

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = EngineHost.CallByName(this, methodName, value, value != null) as IEnumerator;
			return routine == null ? null : EngineHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines() => EngineHost.StopCoroutines(this, co => true);
		public void Invoke(string methodName, float time) => EngineHost.Invoke(this, methodName, time, -1);
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}
