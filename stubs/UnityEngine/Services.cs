// Stand-in for the Unity engine's services: Application, Debug, Screen, SystemInfo, Handheld, PlayerPrefs (a
// file under persistentDataPath), JsonUtility, Resources (src/Resources, else blank art), LayerMask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string version = "1.0";
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The last URL the game opened.</summary>
		public static string lastOpenedURL;

		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				// Unlike Unity, the folder comes from GAME_DATA_DIR or a fixed folder in the
				// user's home, not from the company and product names.
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		/// <summary>
		/// Both folders sit under persistentDataPath and are created on demand, while Unity's
		/// dataPath is the game's own data folder.
		/// </summary>
		public static string dataPath => Sub("Data");
		public static string temporaryCachePath => Sub("Cache");
		/// <summary>src/StreamingAssets as the build copies it beside the game.</summary>
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		static string Sub(string name) { var d = Path.Combine(persistentDataPath, name); Directory.CreateDirectory(d); return d; }

		public static SystemLanguage systemLanguage
		{
			get
			{
				var v = Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE");
				// The language is read from GAME_SYSTEM_LANGUAGE, and only English or Japanese can
				// result; an unset or unknown value gives English.
				return !string.IsNullOrEmpty(v) && Enum.TryParse(v, out SystemLanguage l) ? l : SystemLanguage.English;
			}
		}

		/// <summary>
		/// No browser opens: the URL is only kept and logged.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("[device] open URL: " + url); }

		// The renderer is not there: the screenshot is a blank PNG where the code looks for it.
		public static void CaptureScreenshot(string fileName) => ScreenCapture.CaptureScreenshot(fileName);
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string fileName)
		{
			var path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(Application.persistentDataPath, fileName);
			File.WriteAllBytes(path, Texture2D.BlankPng);
			Debug.Log("[device] screenshot: " + path);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Write(message?.ToString());
		public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning: " + message);
		public static void LogError(object message) => Write("Error: " + message);
		public static void LogException(Exception e)
		{
			EngineHost.Exceptions.Add(e);
			Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
		static void Write(string line)
		{
			EngineHost.Log.Add(line);
			RemoteLogger.Forward(line);
			if (EngineHost.Echo) Console.WriteLine(line);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size and density are fixed, while Unity reports the real display.
		/// </summary>
		public static int width = 750;
		public static int height = 1334;
		public static float dpi = 326;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed device strings, not read from the machine.
		/// </summary>
		public static string operatingSystem => "Android OS 10 / API-29";
		public static string deviceModel => "Stand-in Device";
	}

	public static class Handheld
	{
		/// <summary>How often the device vibrated.</summary>
		public static int vibrations;
		/// <summary>
		/// Only counts and logs; nothing vibrates.
		/// </summary>
		public static void Vibrate() { vibrations++; Debug.Log("[device] vibrate"); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, string> Values
		{
			get
			{
				// The file is read again whenever persistentDataPath moves, as when GAME_DATA_DIR
				// changes.
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }

		/// <summary>
		/// Each setter writes the whole file at once, while Unity writes on Save or quit; values
		/// carry a type prefix, so a getter of another type sees its default.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); Save(); }
		public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); Save(); }
		public static void SetString(string key, string value) { Values[key] = "s:" + value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		/// <summary>Every saved key with its value, for the host's `prefs` command.</summary>
		public static IEnumerable<KeyValuePair<string, string>> All() => Values.OrderBy(p => p.Key).Select(p => new KeyValuePair<string, string>(p.Key, p.Value.Substring(2)));
	}

	public static class LayerMask
	{
		static readonly List<string> names = new List<string>();
		/// <summary>
		/// An unknown name gets the next layer from 8 up on first use, while Unity returns -1 for a
		/// layer that is not defined.
		/// </summary>
		public static int NameToLayer(string name)
		{
			if (name == "Default") return 0;
			if (!names.Contains(name)) names.Add(name);
			return 8 + names.IndexOf(name);
		}
		public static string LayerToName(int layer) => layer == 0 ? "Default" : layer - 8 >= 0 && layer - 8 < names.Count ? names[layer - 8] : "";
	}

	// Unity's JsonUtility: the public and [SerializeField] fields of [Serializable] classes.
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
			using var doc = JsonDocument.Parse(json);
			return Read(doc.RootElement, type, null);
		}
		public static void FromJsonOverwrite(string json, object target)
		{
			using var doc = JsonDocument.Parse(json);
			Populate(target, doc.RootElement);
		}
		public static string ToJson(object obj) => ToJson(obj, false);
		/// <summary>
		/// prettyPrint is ignored, so the output is always on one line.
		/// </summary>
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj);
			return sb.ToString();
		}

		// text as Unity writes it: only quotes, backslashes and control characters are escaped
		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized).OrderBy(f => f.MetadataToken);

		static void Populate(object target, JsonElement e)
		{
			foreach (var f in Fields(target.GetType()))
			{
				if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
				else if (f.GetValue(target) == null) f.SetValue(target, Default(f.FieldType));
			}
		}

		static object Default(Type t)
		{
			if (t == typeof(string)) return null;
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsClass && t.GetConstructor(Type.EmptyTypes) != null && (t.IsSerializable || IsList(t))) return Activator.CreateInstance(t);
			return null;
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static object Read(JsonElement v, Type t, object existing)
		{
			if (v.ValueKind == JsonValueKind.Null) return Default(t);
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal))
			{
				var d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
				return Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t, CultureInfo.InvariantCulture);
			}
			if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(x, et, null)).ToList() : new List<object>();
				if (t.IsArray)
				{
					var arr = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					return arr;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (var i in items) list.Add(i);
				return list;
			}
			var obj = existing ?? Activator.CreateInstance(t, true);
			Populate(obj, v);
			return obj;
		}

		static void WriteObject(StringBuilder sb, object obj)
		{
			sb.Append('{');
			bool first = true;
			foreach (var f in Fields(obj.GetType()))
			{
				if (!first) sb.Append(',');
				first = false;
				sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
				WriteValue(sb, f.GetValue(obj), f.FieldType);
			}
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object v, Type t)
		{
			if (t == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? "", Plain));
			else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
			else if (t.IsEnum) sb.Append(Convert.ToInt64(v));
			else if (t == typeof(float)) sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
			else if (t == typeof(double)) sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
			else if (t.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
			else if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (v != null)
					foreach (var item in (IEnumerable)v)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteValue(sb, item, et);
					}
				sb.Append(']');
			}
			else WriteObject(sb, v ?? Activator.CreateInstance(t, true));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public byte[] bytes { get; }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; text = Encoding.UTF8.GetString(bytes); }
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes" };
		/// <summary>src/Resources as the build copies it beside the game.</summary>
		public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Reset() => cache.Clear();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, null);
		public static Object Load(string path, Type type)
		{
			var key = path + "|" + type?.Name;
			if (cache.TryGetValue(key, out var hit)) return hit;
			return cache[key] = LoadUncached(path, type);
		}

		static Object LoadUncached(string path, Type type)
		{
			var file = Path.Combine(Folder, path);
			foreach (var ext in textExtensions)
				if (File.Exists(file + ext) && (type == null || type == typeof(TextAsset) || type == typeof(Object)))
					return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
			if (File.Exists(file + ".prefab") && (type == null || type == typeof(GameObject) || type == typeof(Object)))
				return Prefab.Build(File.ReadAllText(file + ".prefab"));
			// missing art: a blank placeholder of the kind asked for, or that the folder holds
			if (type == null || type == typeof(Object)) type = KindOf(path);
			if (type == null || type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject)) return new GameObject(Path.GetFileName(path), (SceneData)null);
			var blank = (Object)Activator.CreateInstance(type, true);
			blank.name = Path.GetFileName(path);
			return blank;
		}

		static Type KindOf(string path)
		{
			var top = path.Split('/')[0].ToLowerInvariant();
			switch (top)
			{
				case "prefabs": return typeof(GameObject);
				case "svg": return typeof(SVGImporter.SVGAsset);
				case "textures": case "texture": return typeof(Texture2D);
				case "materials": case "material": return typeof(Material);
				case "sprites": case "sprite": return typeof(Sprite);
				case "sound": case "sounds": case "audio": case "bgm": case "se": return typeof(AudioClip);
				default: return null;
			}
		}

		/// <summary>
		/// Only the one asset at the path is returned, while Unity loads every asset in that
		/// folder.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var one = Load<T>(path);
			return one == null ? new T[0] : new[] { one };
		}

		internal static JsonDocument LoadSceneStart(string scene)
		{
			var file = Path.Combine(Folder, "SceneStart", scene + ".json");
			return File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)) : null;
		}
	}

	// A prefab description: {name, layer, tag, active, components: ["Type" or {"type": "Type", field: value}], children: [...]};
	// a field that refers to objects of the prefab takes their paths from its root
	internal static class Prefab
	{
		internal static void AddComponent(GameObject go, JsonElement c, List<Action<GameObject>> links = null)
		{
			var typeName = c.ValueKind == JsonValueKind.String ? c.GetString() : c.GetProperty("type").GetString();
			var type = typeof(Prefab).Assembly.GetTypes().FirstOrDefault(x => x.Name == typeName && typeof(Component).IsAssignableFrom(x)) ?? EngineHost.FindGameType(typeName);
			var component = go.AddComponent(type);
			if (c.ValueKind == JsonValueKind.Object)
				foreach (var p in c.EnumerateObject())
					if (p.Name == "type") continue;
					else if (links != null && Link(component, p) is Action<GameObject> link) links.Add(link);
					else JsonUtility.FromJsonOverwrite("{" + JsonSerializer.Serialize(p.Name) + ":" + p.Value.GetRawText() + "}", component);
		}

		internal static GameObject Build(string json)
		{
			using var doc = JsonDocument.Parse(json);
			var links = new List<Action<GameObject>>();
			var root = Node(doc.RootElement, null, links);
			foreach (var link in links) link(root);
			return root;
		}

		// a field that holds objects of the prefab is given as their paths from the prefab's root ("" is the root)
		static Action<GameObject> Link(Component component, JsonProperty p)
		{
			var f = component.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var isList = f != null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>));
			var et = f == null ? null : f.FieldType.IsArray ? f.FieldType.GetElementType() : isList ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
			if (et == null || !typeof(Object).IsAssignableFrom(et)) return null;
			var paths = isList ? p.Value.EnumerateArray().Select(x => x.GetString()).ToList() : new List<string> { p.Value.GetString() };
			return root =>
			{
				var found = paths.Select(path => { var t = path.Length == 0 ? root.transform : root.transform.FindExisting(path); return t == null ? null : et == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(et); }).ToList();
				if (!isList) { f.SetValue(component, found[0]); return; }
				var list = f.FieldType.IsArray ? (IList)Array.CreateInstance(et, found.Count) : (IList)Activator.CreateInstance(f.FieldType);
				for (int i = 0; i < found.Count; i++) if (list.IsFixedSize) list[i] = found[i]; else list.Add(found[i]);
				f.SetValue(component, list);
			};
		}

		static GameObject Node(JsonElement e, Transform parent, List<Action<GameObject>> links)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "prefab", (SceneData)null);
			if (parent != null) go.transform.Attach(parent, false);
			if (e.TryGetProperty("layer", out var l)) go.layer = l.ValueKind == JsonValueKind.Number ? l.GetInt32() : LayerMask.NameToLayer(l.GetString());
			if (e.TryGetProperty("tag", out var t)) go.tag = t.GetString();
			if (e.TryGetProperty("active", out var a)) go.active = a.GetBoolean();
			if (e.TryGetProperty("components", out var comps))
				foreach (var c in comps.EnumerateArray()) AddComponent(go, c, links);
			if (e.TryGetProperty("children", out var children))
				foreach (var c in children.EnumerateArray()) Node(c, go.transform, links);
			return go;
		}
	}
}
