// The host's part: what the Unity player and the device do for the game, as typed commands
// (see the README). The example reads them from its input; the tests send them the same way.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Most commands end in EngineHost.RunFrame so the next one sees their effect; show, prefs, quit,
/// unknown words and blank or # lines run no frame.
/// </summary>
public class Player
{
	/// <summary>
	/// Receives the show and prefs listings and the not-found notes.
	/// </summary>
	readonly TextWriter output;

	public Player(TextWriter output) { this.output = output; }

	/// <summary>Loads the first scene and runs its first frame.</summary>
	public void Start()
	{
		EngineHost.Start("LoadingScene");
		EngineHost.RunFrame();
	}

	/// <summary>Runs one command; false for quit.</summary>
	public bool Run(string line)
	{
		// Splits once, so a typed text or a call's arguments keep their spaces; empty lines and
		// lines starting with # are skipped.
		var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
		var rest = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "wait": EngineHost.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
			case "call": Call(rest); EngineHost.RunFrame(); break;
			case "click": Click(rest); EngineHost.RunFrame(); break;
			case "type":
				var t = rest.Split(new[] { ' ' }, 2);
				// If the path finds nothing, ?. skips the whole rest of the chain, Argument
				// included; the text may be quoted and defaults to empty.
				Object(t[0])?.GetComponent<InputField>().Type(t.Length > 1 ? (string)Argument(t[1], typeof(string)) : "");
				EngineHost.RunFrame();
				break;
			case "select":
				var d = rest.Split(new[] { ' ' }, 2);
				var dropdown = Object(d[0])?.GetComponent<Dropdown>();
				if (dropdown != null) dropdown.value = int.Parse(d[1]);
				EngineHost.RunFrame();
				break;
			// A frame runs after the press and another after the release, so the game sees the
			// touch go down and up in separate frames; press, move and release split these steps
			// for drags.
			case "tap": Input.Press(Point(rest)); EngineHost.RunFrame(); Input.Release(); EngineHost.RunFrame(); break;
			case "press": Input.Press(Point(rest)); EngineHost.RunFrame(); break;
			case "move": Input.Move(Point(rest)); EngineHost.RunFrame(); break;
			case "release": Input.Release(); EngineHost.RunFrame(); break;
			case "pause": EngineHost.Pause(true); EngineHost.RunFrame(); break;
			case "resume": EngineHost.Pause(false); EngineHost.RunFrame(); break;
			case "show": Show(); break;
			case "prefs": foreach (var p in PlayerPrefs.All()) output.WriteLine(p.Key + " = " + p.Value); break;
			case "quit": return false;
			default: output.WriteLine("unknown command: " + parts[0]); break;
		}
		return true;
	}

	/// <summary>
	/// Reads "x y" screen pixels in the invariant culture, with repeated spaces allowed: "tap 120
	/// 300" gives (120, 300, 0). Extra numbers are ignored, and fewer than two throw.
	/// </summary>
	static Vector3 Point(string s)
	{
		var xy = s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
		return new Vector3(xy[0], xy[1], 0);
	}

	// an object by its hierarchy path from a scene's root, or else by name
	static GameObject Object(string path)
	{
		foreach (var root in Roots())
		{
			if (path == root.name) return root;
			// Each root named like the first part is tried with Transform.Find on the rest.
			if (path.StartsWith(root.name + "/"))
			{
				var t = root.transform.Find(path.Substring(root.name.Length + 1));
				if (t != null) return t.gameObject;
			}
		}
		// Otherwise the first object anywhere with exactly this name, inactive ones included; a
		// path that matched no root is compared as a whole name.
		return Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).FirstOrDefault(t => t.name == path)?.gameObject;
	}

	static GameObject[] Roots() => EngineHost.RootObjects();

	void Click(string path)
	{
		var go = Object(path);
		if (go == null) { output.WriteLine("no object " + path); return; }
		// Calls the listeners directly, so a button that is not interactable still acts; the
		// object must carry a Button.
		go.GetComponent<Button>().onClick.Invoke();
	}

	// what a button wired in the Inspector does: a public method of the game's component in a loaded scene, or of
	// a GameObject by its path or name (SetActive); several arguments are separated by spaces
	void Call(string text)
	{
		var parts = text.Split(new[] { ' ' }, 2);
		// The method name follows the last dot, so "Canvas/Panel.SetActive false" targets the
		// object at Canvas/Panel; the first word needs a dot.
		var dot = parts[0].LastIndexOf('.');
		var typeName = parts[0].Substring(0, dot);
		var methodName = parts[0].Substring(dot + 1);
		// A component with that class name (no namespace) wins over an object with that name, and
		// inactive ones count.
		object target = Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).FirstOrDefault(c => c.GetType().Name == typeName);
		target ??= Object(typeName);
		if (target == null) { output.WriteLine("no " + typeName + " in the loaded scenes"); return; }
		var words = parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
		var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName).ToArray();
		// Preference order: a one-parameter method if argument text follows (otherwise a
		// parameterless one), then one whose parameters are all optional, then one with a
		// parameter per word. With M(string) and M(int, int), "X.M 3 4" picks M(string), which
		// gets "3 4" whole.
		var method = methods.FirstOrDefault(m => m.GetParameters().Length == (parts.Length > 1 ? 1 : 0)) ?? methods.FirstOrDefault(m => m.GetParameters().All(p => p.IsOptional))
			?? methods.FirstOrDefault(m => m.GetParameters().Length == words.Length);
		if (method == null) { output.WriteLine("no method " + parts[0]); return; }
		var ps = method.GetParameters();
		var args = ps.Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
		// Words go one per parameter only when there are several parameters and the counts match;
		// otherwise the whole rest goes to the first parameter.
		if (ps.Length > 1 && words.Length == ps.Length) for (int i = 0; i < ps.Length; i++) args[i] = Argument(words[i], ps[i].ParameterType);
		else if (parts.Length > 1 && ps.Length > 0) args[0] = Argument(parts[1], ps[0].ParameterType);
		EngineHost.Guard(() => method.Invoke(target, args));
	}

	static object Argument(string s, Type type)
	{
		// Strips one pair of surrounding quotes. Objects and components are then found by path or
		// name, and Enum.Parse is case-sensitive while bool.Parse is not.
		if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
		if (type == typeof(GameObject)) return Object(s);
		if (typeof(Component).IsAssignableFrom(type)) return Object(s)?.GetComponent(type);
		if (type == typeof(bool)) return bool.Parse(s);
		if (type.IsEnum) return Enum.Parse(type, s);
		return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	// the renderer's stand-in: the active objects with their texts and values, and where each collider is on screen
	void Show()
	{
		foreach (var root in Roots()) Show(root, 0);
	}

	void Show(GameObject go, int depth)
	{
		if (!go.activeInHierarchy) return;
		var line = new string(' ', depth * 2) + go.name;
		foreach (var c in go.GetComponents<Component>())
		{
			switch (c)
			{
				case Text t when !string.IsNullOrEmpty(t.text): line += " \"" + t.text.Replace("\n", "\\n") + "\""; break;
				case TMP_Text t when !string.IsNullOrEmpty(t.text): line += " \"" + t.text.Replace("\n", "\\n") + "\""; break;
				case InputField f: line += " [input \"" + f.text + "\"]"; break;
				case Dropdown d: line += " [dropdown " + d.value + (d.value < d.options.Count ? " " + d.options[d.value].text : "") + "]"; break;
				case Slider s: line += " [slider " + s.value.ToString(CultureInfo.InvariantCulture) + "]"; break;
				case Button b when !b.interactable: line += " [button off]"; break;
				case Collider col when col.enabled && Camera.main != null:
					var p = Camera.main.WorldToScreenPoint(col.transform.position);
					// The collider's position in main-camera screen pixels, rounded, with its
					// layer's name; these are the numbers that tap and press take. A z of 0 or
					// less is behind the camera and gets no tag.
					if (p.z > 0) line += $" [{LayerMask.LayerToName(go.layer)} at {p.x.ToString("F0", CultureInfo.InvariantCulture)} {p.y.ToString("F0", CultureInfo.InvariantCulture)}]";
					break;
			}
		}
		output.WriteLine(line);
		foreach (Transform child in go.transform) Show(child.gameObject, depth + 1);
	}
}
