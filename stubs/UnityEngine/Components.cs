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
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { set => SetTexture("_MainTex", value); }
		public void SetColor(string name, Color value) => properties[name] = value;
		public Color GetColor(string name) => properties.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetFloat(string name, float value) => properties[name] = value;
		public void SetTexture(string name, Texture value) => properties[name] = value;
		public void SetInt(string name, int value) => properties[name] = value;
		public int renderQueue = -1;
		/// <summary>
		/// These three do nothing in this stub, unlike Unity, where a keyword switches a shader
		/// variant and an override tag changes how the material is rendered.
		/// </summary>
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
		public void SetOverrideTag(string tag, string value) { }
	}

	public class Texture : Object { public int width = 1, height = 1; }
	public enum TextureFormat { RGBA32 = 4 }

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
		/// <summary>
		/// Any non-null bytes give true here, and width and height stay as they were, unlike Unity,
		/// which decodes the PNG or JPG data, resizes the texture to the image and gives false for
		/// data it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data) => data != null;
	}
	public class Sprite : Object
	{
		/// <summary>
		/// The texture, rect and pivot are ignored and the sprite carries none of them, unlike
		/// Unity's.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
	}
	public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; }
	public class AudioClip : Object { }
	public class GUISkin : Object { }

	public class Renderer : Component
	{
		Material[] mats;
		public Material material { get { if (mats == null || mats.Length == 0) mats = new[] { new Material { name = name } }; return mats[0]; } }
		public Material[] materials { get { if (mats == null) material.ToString(); return mats; } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh = new Mesh(); }

	public class Light : Behaviour
	{
		public float intensity = 1;
		public Color color = Color.white;
	}
	public class LensFlare : Behaviour { }

	public static class RenderSettings
	{
		public static Material skybox = new Material { name = "skybox" };
	}

	public class AudioListener : Behaviour { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop is called, unlike Unity, where it turns false when a
		/// clip that does not loop reaches its end.
		/// </summary>
		public void Play() { isPlaying = clip != null; Debug.Log("[audio] play " + clip?.name + (loop ? " (loop)" : "")); }
		public void Stop() { isPlaying = false; }
	}

	public class AnimatorControllerParameter
	{
		public string name;
	}
	public struct AnimatorStateInfo
	{
		internal string stateName;
		public bool IsName(string name) => stateName == name;
	}
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		/// <summary>The parameters the controller declares; a parameter the code sets is declared by that.</summary>
		public AnimatorControllerParameter[] parameters => values.Select(v => new AnimatorControllerParameter { name = v.Key }).ToArray();
		public void SetBool(string name, bool value) => values[name] = value;
		public bool GetBool(string name) => values.TryGetValue(name, out var v) && v is bool b && b;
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
	}
	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public float planeDistance = 100;
	}
	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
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
		public float aspect => (float)Screen.width / Screen.height;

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
			// The camera's viewport rect is ignored and the whole Screen is used, unlike Unity,
			// which maps into the camera's pixel rect.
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
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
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
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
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
					// Every collider, whatever its shape, is an axis-aligned box here. Rotation is
					// ignored, and a ray that starts inside a box hits it at distance 0. Unity
					// uses the collider's real shape and orientation and reports no collider that
					// the ray starts inside.
					Vector3 center = go.transform.position, half;
					var ls = go.transform.lossyScale;
					if (c is BoxCollider b) { center = go.transform.TransformPoint(b.center); half = Vector3.Scale(b.size, ls) / 2; }
					else half = ls / 2;
					half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
					if (RayBox(ray, center - half, center + half, out var d) && d <= best)
					{
						best = d;
						found = true;
						hit = new RaycastHit { collider = c };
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

	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// The pointer is set by the host (the example's tap, press and release, or a test).
	public static class Input
	{
		public static Vector3 mousePosition;
		static bool held;
		static int downAt = -1, upAt = -1;
		public static readonly List<Touch> touches = new List<Touch>();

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
		/// <summary>
		/// No key is ever held in this stub, unlike Unity, which reports the keyboard's state.
		/// </summary>
		public static bool GetKey(string name) => false;
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// an overlay canvas: screen points map one to one, centred on the rectangle
			var origin = cam == null ? rect.position : (Vector3)cam.WorldToScreenPoint(rect.position);
			// The rectangle's pivot, rotation and scale are ignored and the call always succeeds,
			// unlike Unity, which gives false when the point cannot reach the rectangle's plane.
			localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
			return true;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1 }
}
