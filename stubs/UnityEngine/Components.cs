// Stand-in for the Unity engine's components and assets: rendering, audio, animation, lights and particles hold
// the values set and draw nothing; Camera, Input and Physics do real projection and ray maths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public static implicit operator Color32(Color c) => new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255));
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string name, Color value) => properties[name] = value;
		public Color GetColor(string name) => properties.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetFloat(string name, float value) => properties[name] = value;
		public float GetFloat(string name) => properties.TryGetValue(name, out var v) && v is float f ? f : 0;
		public void SetTexture(string name, Texture value) => properties[name] = value;
		public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
		public bool HasProperty(string name) => true;
		public void SetInt(string name, int value) => properties[name] = value;
		public int renderQueue = -1;
		readonly HashSet<string> keywords = new HashSet<string>();
		public void EnableKeyword(string keyword) => keywords.Add(keyword);
		public void DisableKeyword(string keyword) => keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
		readonly Dictionary<string, string> tags = new Dictionary<string, string>();
		public void SetOverrideTag(string tag, string value) => tags[tag] = value;
		public string GetTag(string tag, bool searchFallbacks) => tags.TryGetValue(tag, out var v) ? v : "";
	}

	public class Texture : Object { public int width = 1, height = 1; }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public static class ColorUtility
	{
		// "#RRGGBB", "#RRGGBBAA", "#RGB" or a colour name, as Unity reads them
		public static bool TryParseHtmlString(string html, out Color color)
		{
			color = Color.black;
			if (string.IsNullOrEmpty(html)) return false;
			var names = new Dictionary<string, Color> { { "red", Color.red }, { "green", Color.green }, { "blue", Color.blue }, { "white", Color.white }, { "black", Color.black }, { "yellow", Color.yellow }, { "grey", Color.gray }, { "gray", Color.gray }, { "clear", Color.clear } };
			if (names.TryGetValue(html.ToLowerInvariant(), out color)) return true;
			if (html[0] != '#') return false;
			var hex = html.Substring(1);
			if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var v)) return false;
			if (hex.Length == 6) v = v << 8 | 0xff;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}
		public static string ToHtmlStringRGB(Color c) { Color32 k = c; return $"{k.r:X2}{k.g:X2}{k.b:X2}"; }
		public static string ToHtmlStringRGBA(Color c) { Color32 k = c; return $"{k.r:X2}{k.g:X2}{k.b:X2}{k.a:X2}"; }
	}

	public static class GUIUtility
	{
		// the device clipboard
		public static string systemCopyBuffer { get => UniClipboard.GetText(); set => UniClipboard.SetText(value); }
	}
	public class Texture2D : Texture
	{
		// a 1x1 transparent PNG
		internal static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		public bool LoadImage(byte[] data) => data != null;
		public byte[] EncodeToPNG() => BlankPng;
		public void Apply() { }
	}
	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D();
		public Rect rect => new Rect(0, 0, texture.width, texture.height);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}
	public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; }
	public class AudioClip : Object { public float length; }
	public class GUISkin : Object { }

	public class Renderer : Component
	{
		Material[] mats;
		public bool enabled = true;
		public Material material { get { if (mats == null || mats.Length == 0) mats = new[] { new Material { name = name } }; return mats[0]; } set => mats = new[] { value }; }
		public Material sharedMaterial { get => material; set => material = value; }
		public Material[] materials { get { if (mats == null) material.ToString(); return mats; } set => mats = value; }
		public Material[] sharedMaterials { get => materials; set => materials = value; }
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
		public int sortingOrder;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
	public class MeshFilter : Component { public Mesh mesh = new Mesh(); public Mesh sharedMesh { get => mesh; set => mesh = value; } }

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size / 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public float intensity = 1;
		public Color color = Color.white;
		public LightType type = LightType.Directional;
		public float shadowStrength = 1;
	}
	public class LensFlare : Behaviour { public float brightness = 1; public Color color = Color.white; }

	public static class RenderSettings
	{
		public static Material skybox = new Material { name = "skybox" };
		public static Color ambientLight = Color.gray;
		public static bool fog;
		public static Color fogColor = Color.gray;
	}

	public class AudioListener : Behaviour { public static float volume = 1; }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public float pitch = 1;
		public bool playOnAwake = true;
		public bool mute;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; Debug.Log("[audio] play " + clip?.name + (loop ? " (loop)" : "")); }
		public void PlayOneShot(AudioClip c) { Debug.Log("[audio] play once " + c?.name); }
		public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type = AnimatorControllerParameterType.Bool;
		public bool defaultBool;
	}
	public struct AnimatorStateInfo
	{
		internal string stateName;
		public bool IsName(string name) => stateName == name;
		public float normalizedTime;
		public float length;
	}
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		/// <summary>The parameters the controller declares; a parameter the code sets is declared by that.</summary>
		public AnimatorControllerParameter[] parameters => values.Select(v => new AnimatorControllerParameter { name = v.Key, type = v.Value is bool ? AnimatorControllerParameterType.Bool : v.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Float }).ToArray();
		public void SetBool(string name, bool value) => values[name] = value;
		public bool GetBool(string name) => values.TryGetValue(name, out var v) && v is bool b && b;
		public void SetInteger(string name, int value) => values[name] = value;
		public int GetInteger(string name) => values.TryGetValue(name, out var v) && v is int i ? i : 0;
		public void SetFloat(string name, float value) => values[name] = value;
		public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0;
		public void SetTrigger(string name) => values[name] = true;
		public void ResetTrigger(string name) => values.Remove(name);
		/// <summary>The StateMachineBehaviours on the states of its controller, as the designer attached them.</summary>
		public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		/// <summary>The last state played.</summary>
		public string currentState;
		// As Unity's state machine does when the state changes: the behaviours hear OnStateExit of the state left,
		// then OnStateEnter of the state entered.
		public void Play(string state)
		{
			var left = currentState;
			currentState = state;
			if (left == state) return;
			if (left != null) foreach (var b in behaviours.ToArray()) EngineHost.Guard(() => b.OnStateExit(this, new AnimatorStateInfo { stateName = left }, 0));
			foreach (var b in behaviours.ToArray()) EngineHost.Guard(() => b.OnStateEnter(this, new AnimatorStateInfo { stateName = state }, 0));
		}
		public void Play(string state, int layer) => Play(state);
		public void Play(string state, int layer, float normalizedTime) => Play(state);
		public void CrossFade(string state, float duration) => Play(state);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { stateName = currentState };
	}
	public class RuntimeAnimatorController : Object { }
	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() { }
		public bool loop = true;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public float planeDistance = 100;
		public RenderMode renderMode;
		public float scaleFactor = 1;
		public int sortingOrder;
	}
	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public bool orthographic;
		public float orthographicSize = 5;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;
		public float depth;
		public float aspect => (float)Screen.width / Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		public static Camera main
		{
			get
			{
				var go = EngineHost.LiveObjects().FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		// perspective projection from the camera's transform, field of view and the Screen size
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var local = transform.InverseTransformPoint(p);
			var ls = transform.lossyScale;
			local = new Vector3(local.x * ls.x, local.y * ls.y, local.z * ls.z);
			if (orthographic)
				return new Vector3((local.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (local.y / orthographicSize + 1) / 2 * Screen.height, local.z);
			var t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			var x = local.x / (local.z * t * aspect);
			var y = local.y / (local.z * t);
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, local.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		public Ray ScreenPointToRay(Vector3 p)
		{
			var nx = p.x / Screen.width * 2 - 1;
			var ny = p.y / Screen.height * 2 - 1;
			if (orthographic)
				return new Ray(transform.TransformPoint(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0)), transform.forward);
			var t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			var dir = transform.TransformDirection(new Vector3(nx * t * aspect, ny * t, 1));
			return new Ray(transform.position, dir);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var ray = ScreenPointToRay(p);
			var along = Vector3.Dot(ray.direction, transform.forward);
			return ray.origin + ray.direction * (p.z / (along == 0 ? 1 : along));
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) => origin + direction * d;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.GetComponent<Rigidbody>();
	}

	public class Rigidbody : Component { public bool isKinematic; public bool useGravity = true; public Vector3 velocity; }
	public class Collider : Component { public bool enabled = true; public bool isTrigger; }
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class MeshCollider : Collider { }
	public class CapsuleCollider : Collider { }

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, DefaultRaycastLayers);
		// the nearest active collider of the masked layers, each a box from its world position and lossy scale
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = default;
			float best = maxDistance;
			bool found = false;
			foreach (var go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (var c in go.components.OfType<Collider>())
				{
					if (!c.enabled || c.destroyed) continue;
					Vector3 center = go.transform.position, half;
					var ls = go.transform.lossyScale;
					if (c is BoxCollider b) { center = go.transform.TransformPoint(b.center); half = Vector3.Scale(b.size, ls) / 2; }
					else if (c is SphereCollider s) { center = go.transform.TransformPoint(s.center); half = ls * s.radius; }
					else half = ls / 2;
					half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
					if (RayBox(ray, center - half, center + half, out var d) && d <= best)
					{
						best = d;
						found = true;
						hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
					}
				}
			}
			return found;
		}

		static bool RayBox(Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				var o = ray.origin[i]; var d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f) { if (o < min[i] || o > max[i]) { distance = 0; return false; } continue; }
				var t1 = (min[i] - o) / d; var t2 = (max[i] - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { distance = 0; return false; }
			}
			distance = tmin;
			return true;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

	// The pointer is set by the host (the example's tap, press and release, or a test).
	public static class Input
	{
		public static Vector3 mousePosition;
		static bool held, downFrame, upFrame;
		static int downAt = -1, upAt = -1;
		public static readonly List<Touch> touches = new List<Touch>();
		public static bool multiTouchEnabled = true;

		/// <summary>Puts the pointer down at a screen point; GetMouseButtonDown is true in the next frame.</summary>
		public static void Press(Vector3 position) { mousePosition = position; held = true; downAt = Time.frameCount + 1; }
		/// <summary>Moves the held pointer.</summary>
		public static void Move(Vector3 position) { mousePosition = position; }
		/// <summary>Lifts the pointer; GetMouseButtonUp is true in the next frame.</summary>
		public static void Release() { held = false; upAt = Time.frameCount + 1; }
		internal static void Reset() { held = false; downAt = upAt = -1; touches.Clear(); mousePosition = Vector3.zero; }

		public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == downAt;
		public static bool GetMouseButton(int button) => button == 0 && (held || Time.frameCount == upAt && downAt == upAt);
		public static bool GetMouseButtonUp(int button) => button == 0 && Time.frameCount == upAt;
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int i) => touches[i];
		public static bool GetKey(string name) => false;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyDown(string name) => false;
		public static bool GetButtonDown(string name) => false;
		public static float GetAxis(string name) => 0;
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// an overlay canvas: screen points map one to one, centred on the rectangle
			var origin = cam == null ? rect.position : (Vector3)cam.WorldToScreenPoint(rect.position);
			localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.rect.Contains(screenPoint - (Vector2)rect.position);
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
	public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, Transparent = 3000, Overlay = 4000 }
}
