// Stand-in for the iTween plugin: real tweens in simulated time. Each tween is a component on its target that
// moves, scales, rotates or counts a value from its start to its end over "time" after "delay", and sends
// "onupdate" and "oncomplete" by name to their targets. A looping tween never completes.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuint, easeOutQuint, easeOutBack, easeInBack, easeOutExpo, easeInSine, easeOutSine, easeInOutSine }
	public enum LoopType { none, loop, pingPong }

	public string type, method;
	Hashtable args;
	float delay, time = 1, elapsed;
	bool running, isLocal, reverse;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	Vector3 from, to;
	Vector3[] path;
	object valueFrom, valueTo;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		// An unpaired last item is dropped silently here; iTween's Hash logs an error and returns
		// null for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "move", "to");
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale", "to");
	public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, "rotate", "to");
	public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, "rotate", "by");
	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, "value", "to");

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		var t = target.AddComponent<iTween>();
		t.type = type;
		t.method = method;
		t.args = args;
		t.delay = Number(args, "delay", 0);
		// Only "time" sets the length here: iTween's "speed" and "ignoretimescale" are not read,
		// and "onstart" is never sent.
		t.time = Number(args, "time", 1);
		t.isLocal = args["islocal"] is bool b && b;
		if (args["easetype"] is EaseType e) t.ease = e;
		else if (args["easetype"] is string es && Enum.TryParse(es, out EaseType pe)) t.ease = pe;
		if (args["looptype"] is LoopType l) t.loop = l;
		else if (args["looptype"] is string ls && Enum.TryParse(ls, out LoopType pl)) t.loop = pl;
	}

	static float Number(Hashtable args, string key, float fallback) => args[key] == null ? fallback : Convert.ToSingle(args[key]);

	public static void Stop(GameObject target) => Stop(target, null, false);
	public static void Stop(GameObject target, string type) => Stop(target, type, false);
	public static void Stop(GameObject target, string type, bool includeChildren)
	{
		if (target == null) return;
		foreach (var t in target.GetComponents<iTween>())
			if (type == null || t.type == type.ToLowerInvariant()) t.Dispose();
		if (includeChildren)
			foreach (Transform child in target.transform) Stop(child.gameObject, type, true);
	}

	void Dispose()
	{
		running = false;
		enabled = false;
		Destroy(this);
	}

	void Update()
	{
		if (!enabled || destroyed) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!running) Begin();
		// a tween of no time reaches its end at once
		var p = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
		Apply(reverse ? 1 - p : p);
		if (p < 1 && time > 0) return;
		if (loop == LoopType.none) { Dispose(); Send("oncomplete", null); return; }
		// a looping tween starts again, from its start or back from its end
		elapsed = delay;
		if (loop == LoopType.pingPong) reverse = !reverse;
	}

	void Begin()
	{
		running = true;
		// a newer tween of the same kind on the object takes over; value tweens run side by side, as iTween's conflict check skips them
		foreach (var other in GetComponents<iTween>())
			if (other != this && other.running && other.type == type && type != "value") other.Dispose();
		var tr = transform;
		switch (type)
		{
			case "move":
				from = isLocal ? tr.localPosition : tr.position;
				if (args["path"] is Vector3[] points) { path = new[] { from }.Concat(points).ToArray(); to = points.Last(); }
				else to = Target(from, "position", method == "by");
				break;
			case "scale":
				from = tr.localScale;
				to = Target(from, "scale", method == "by");
				break;
			case "rotate":
				from = isLocal ? tr.localEulerAngles : tr.eulerAngles;
				if (method == "by") to = from + Target(Vector3.zero, "amount", true) * 360f;
				else
				{
					to = Target(from, "rotation", false);
					// the shortest way round
					for (int i = 0; i < 3; i++) { var d = Mathf.Repeat(to[i] - from[i] + 180, 360) - 180; to[i] = from[i] + d; }
				}
				break;
			case "value":
				valueFrom = args["from"];
				valueTo = args["to"];
				break;
		}
	}

	Vector3 Target(Vector3 start, string whole, bool relative)
	{
		var v = relative ? Vector3.zero : start;
		if (args[whole] is Vector3 w) v = w;
		else if (args[whole] is Transform t) v = whole == "scale" ? t.localScale : whole == "rotation" ? t.eulerAngles : t.position;
		if (args["x"] != null) v.x = Number(args, "x", 0);
		if (args["y"] != null) v.y = Number(args, "y", 0);
		if (args["z"] != null) v.z = Number(args, "z", 0);
		return relative && whole != "amount" ? start + v : v;
	}

	void Apply(float p)
	{
		var e = Ease(p);
		var tr = transform;
		switch (type)
		{
			case "move":
				var pos = path == null ? Vector3.LerpUnclamped(from, to, e) : AlongPath(e);
				if (isLocal) tr.localPosition = pos; else tr.position = pos;
				break;
			case "scale":
				tr.localScale = Vector3.LerpUnclamped(from, to, e);
				break;
			case "rotate":
				var r = Vector3.LerpUnclamped(from, to, e);
				if (isLocal) tr.localEulerAngles = r; else tr.eulerAngles = r;
				break;
			case "value":
				object value;
				if (valueFrom is Color cf && valueTo is Color ct) value = new Color(cf.r + (ct.r - cf.r) * e, cf.g + (ct.g - cf.g) * e, cf.b + (ct.b - cf.b) * e, cf.a + (ct.a - cf.a) * e);
				else if (valueFrom is Vector3 vf && valueTo is Vector3 vt) value = Vector3.LerpUnclamped(vf, vt, e);
				else if (valueFrom is Vector2 v2f && valueTo is Vector2 v2t) value = (Vector2)Vector3.LerpUnclamped(v2f, v2t, e);
				else { var f = Convert.ToSingle(valueFrom); value = f + (Convert.ToSingle(valueTo) - f) * e; }
				Send("onupdate", value);
				return;
		}
		if (args["onupdate"] != null) Send("onupdate", null);
	}

	Vector3 AlongPath(float e)
	{
		// The points are joined by straight segments, each taking an equal share of the tween;
		// iTween moves along a curved spline through them.
		var segments = path.Length - 1;
		var at = Mathf.Clamp(e, 0, 1) * segments;
		var i = Math.Min((int)at, segments - 1);
		return Vector3.LerpUnclamped(path[i], path[i + 1], at - i);
	}

	void Send(string key, object value)
	{
		if (!(args[key] is string name)) return;
		var target = args[key + "target"] as GameObject ?? gameObject;
		var param = args[key + "params"] ?? value;
		if (target != null) target.SendMessage(name, param);
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: { var u = t - 1; return u * u * u + 1; }
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: { var u = t - 1; return u * u * u * u * u + 1; }
			case EaseType.easeOutBack: { const float s = 1.70158f; var u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
			case EaseType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1) * t - s); }
			case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
			case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
			default: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
		}
	}
}
