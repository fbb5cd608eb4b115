// Stand-in for iTween: a component added to the tweened object that moves, scales, turns, shakes
// or drives a value over the engine's frames with the easing asked for, and sends its
// onstart/onupdate/oncomplete callbacks (a message name, sent to the target, or a delegate).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInQuint,
		easeInSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeOutElastic,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	// every tween not yet stopped, for Stop() and ClearInvalidTweeens()
	private static readonly List<iTween> s_Tweens = new List<iTween>();

	private string m_Type;		// "move", "scale", "rotate", "shake", "value"
	private string m_Name;
	private Hashtable m_Args;
	private bool m_Local;
	private float m_Delay;
	private float m_Time = 1f;
	private float m_Elapsed;
	private EaseType m_Ease = EaseType.easeOutExpo;
	private LoopType m_Loop = LoopType.none;
	private bool m_Started;
	private bool m_Stopped;
	private bool m_FromSet;		// MoveFrom/ScaleFrom: the ends are fixed at the call
	private bool m_Reverse;
	private Vector3 m_From;
	private Vector3 m_To;
	private Vector3[] m_Path;
	private float m_ValueFrom;
	private float m_ValueTo;
	private object m_Current;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)		{ Launch(target, "move", args, false); }
	public static void MoveFrom(GameObject target, Hashtable args)		{ Launch(target, "move", args, true); }
	public static void ScaleTo(GameObject target, Hashtable args)		{ Launch(target, "scale", args, false); }
	public static void ScaleFrom(GameObject target, Hashtable args)		{ Launch(target, "scale", args, true); }
	public static void RotateTo(GameObject target, Hashtable args)		{ Launch(target, "rotate", args, false); }
	public static void RotateAdd(GameObject target, Hashtable args)		{ Launch(target, "rotateadd", args, false); }
	public static void ShakePosition(GameObject target, Hashtable args)	{ Launch(target, "shake", args, false); }
	public static void ValueTo(GameObject target, Hashtable args)		{ Launch(target, "value", args, false); }

	/// <summary>Stops every running tween.</summary>
	public static void Stop()
	{
		ClearInvalidTweeens();
		foreach (var tween in s_Tweens.ToArray()) {
			tween.Kill();
		}
	}

	public static void Stop(GameObject target)
	{
		foreach (var tween in target.GetComponents<iTween>()) {
			tween.Kill();
		}
	}

	/// <summary>Stops the tweens of one kind ("move", "scale", "rotate", "shake", "value").</summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (var tween in target.GetComponents<iTween>()) {
			if (tween.m_Type.StartsWith(type.ToLowerInvariant())) {
				tween.Kill();
			}
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (var tween in target.GetComponents<iTween>()) {
			if (tween.m_Name == name) {
				tween.Kill();
			}
		}
	}

	/// <summary>Puts the tweens of that name at their end and sends their oncomplete.</summary>
	public static void StopAndCompleteByName(GameObject target, string name)
	{
		foreach (var tween in target.GetComponents<iTween>()) {
			if (tween.m_Name == name && !tween.m_Stopped) {
				if (!tween.m_Started) {
					tween.Begin();
				}
				tween.Apply(1f);
				tween.Kill();
				tween.Callback("oncomplete");
			}
		}
	}

	/// <summary>Forgets the tweens whose object is gone.</summary>
	public static void ClearInvalidTweeens()
	{
		s_Tweens.RemoveAll(t => t == null || t.gameObject == null);
	}

	private static void Launch(GameObject target, string type, Hashtable args, bool from)
	{
		var tween = target.AddComponent<iTween>();
		tween.m_Type = type;
		tween.m_Args = args;
		tween.m_Name = args["name"] as string;
		tween.m_Local = args.ContainsKey("islocal") && (bool)args["islocal"];
		if (args.ContainsKey("delay"))		tween.m_Delay = Num(args["delay"]);
		if (args.ContainsKey("time"))		tween.m_Time = Num(args["time"]);
		if (args.ContainsKey("easetype"))	tween.m_Ease = (EaseType)args["easetype"];
		if (args.ContainsKey("looptype"))	tween.m_Loop = (LoopType)args["looptype"];
		s_Tweens.Add(tween);
		if (from) {
			// the object jumps to the given values now and tweens back to where it was
			Vector3 now = tween.Current();
			Vector3 given = tween.Target(now);
			tween.Set(given);
			tween.m_From = given;
			tween.m_To = now;
			tween.m_FromSet = true;
		}
		if (tween.m_Delay <= 0f) {
			tween.Begin();
		}
	}

	private static float Num(object value)
	{
		return Convert.ToSingle(value);
	}

	private void Begin()
	{
		m_Started = true;
		// a newer tween of the same kind takes the object over
		if (m_Type != "value") {
			foreach (var other in GetComponents<iTween>()) {
				if (other != this && other.m_Started && !other.m_Stopped && other.m_Type == m_Type) {
					other.Kill();
				}
			}
		}
		switch (m_Type) {
		case "value":
			m_ValueFrom = Num(m_Args["from"]);
			m_ValueTo = Num(m_Args["to"]);
			break;
		case "shake":
			m_From = Current();
			m_To = new Vector3(Amount("x"), Amount("y"), Amount("z"));
			break;
		case "rotateadd":
			m_From = Current();
			m_To = m_From + new Vector3(Amount("x"), Amount("y"), Amount("z"));
			break;
		case "rotate":
			m_From = Current();
			m_To = Target(m_From);
			// each angle takes the short way round
			m_To = m_From + new Vector3(Mathf.DeltaAngle(m_From.x, m_To.x), Mathf.DeltaAngle(m_From.y, m_To.y), Mathf.DeltaAngle(m_From.z, m_To.z));
			break;
		default:
			if (m_FromSet) {
				break;
			}
			m_From = Current();
			if (m_Type == "move" && m_Args["path"] is Vector3[] path) {
				bool moveToPath = !m_Args.ContainsKey("movetopath") || (bool)m_Args["movetopath"];
				var nodes = new List<Vector3>();
				if (moveToPath) {
					nodes.Add(m_From);
				}
				nodes.AddRange(path);
				m_Path = nodes.ToArray();
				m_From = m_Path[0];
				m_To = m_Path[m_Path.Length - 1];
			} else {
				m_To = Target(m_From);
			}
			break;
		}
		if (m_Args.ContainsKey("speed")) {
			m_Time = Length() / Num(m_Args["speed"]);
		}
		Callback("onstart");
	}

	private float Amount(string axis)
	{
		return m_Args.ContainsKey(axis) ? Num(m_Args[axis]) : 0f;
	}

	// the end values asked for: a whole vector, or single axes over the current ones
	private Vector3 Target(Vector3 now)
	{
		string whole = m_Type == "move" ? "position" : m_Type == "scale" ? "scale" : "rotation";
		if (m_Args.ContainsKey(whole)) {
			object value = m_Args[whole];
			return value is Transform t ? (whole == "position" ? t.position : whole == "scale" ? t.localScale : t.eulerAngles) : (Vector3)value;
		}
		if (m_Args.ContainsKey("x")) now.x = Num(m_Args["x"]);
		if (m_Args.ContainsKey("y")) now.y = Num(m_Args["y"]);
		if (m_Args.ContainsKey("z")) now.z = Num(m_Args["z"]);
		return now;
	}

	private float Length()
	{
		if (m_Type == "value") {
			return Mathf.Abs(m_ValueTo - m_ValueFrom);
		}
		if (m_Path == null) {
			return Vector3.Distance(m_From, m_To);
		}
		float length = 0f;
		for (int i = 1; i < m_Path.Length; i++) {
			length += Vector3.Distance(m_Path[i - 1], m_Path[i]);
		}
		return length;
	}

	private Vector3 Current()
	{
		if (m_Type == "scale") {
			return transform.localScale;
		}
		if (m_Type.StartsWith("rotate")) {
			return m_Local ? transform.localEulerAngles : transform.eulerAngles;
		}
		return m_Local ? transform.localPosition : transform.position;
	}

	private void Set(Vector3 value)
	{
		if (m_Type == "scale") {
			transform.localScale = value;
		} else if (m_Type.StartsWith("rotate")) {
			if (m_Local) transform.localEulerAngles = value;
			else transform.eulerAngles = value;
		} else if (m_Local) {
			transform.localPosition = value;
		} else {
			transform.position = value;
		}
	}

	void Update()
	{
		if (m_Stopped) {
			return;
		}
		float dt = Time.deltaTime;
		if (!m_Started) {
			m_Delay -= dt;
			if (m_Delay > 0f) {
				return;
			}
			Begin();
			dt = -m_Delay;
		}
		m_Elapsed += dt;
		float rate = m_Time > 0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
		Apply(m_Reverse ? 1f - rate : rate);
		Callback("onupdate");
		if (rate < 1f || m_Stopped) {
			return;
		}
		if (m_Loop == LoopType.none) {
			Kill();
		} else {
			m_Elapsed = 0f;
			if (m_Loop == LoopType.pingPong) {
				m_Reverse = !m_Reverse;
			}
		}
		Callback("oncomplete");
	}

	private void Apply(float rate)
	{
		float e = Ease(m_Ease, rate);
		switch (m_Type) {
		case "value":
			m_Current = m_ValueFrom + (m_ValueTo - m_ValueFrom) * e;
			return;
		case "shake":
			// random offsets within the amounts, fading out; back in place at the end
			Vector3 offset = rate >= 1f ? Vector3.zero : Vector3.Scale(m_To, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1f - rate);
			Set(m_From + offset);
			m_Current = m_From + offset;
			return;
		}
		Vector3 value = m_Path == null ? m_From + (m_To - m_From) * e : OnPath(e);
		Set(value);
		m_Current = value;
	}

	// the point at that fraction of the path's length
	private Vector3 OnPath(float rate)
	{
		// Walks straight segments between the nodes, measured by length. iTween itself moves along
		// a curved spline through the nodes, so points between nodes differ from it.
		float left = Length() * rate;
		for (int i = 1; i < m_Path.Length; i++) {
			float part = Vector3.Distance(m_Path[i - 1], m_Path[i]);
			if (left <= part && part > 0f) {
				return Vector3.Lerp(m_Path[i - 1], m_Path[i], left / part);
			}
			left -= part;
		}
		return rate <= 0f ? m_Path[0] : m_Path[m_Path.Length - 1];
	}

	private void Kill()
	{
		m_Stopped = true;
		s_Tweens.Remove(this);
		Destroy(this);
	}

	// a message name (sent to the "...target" object or this one) or a delegate given the current value
	private void Callback(string key)
	{
		object callback = m_Args[key];
		if (callback is string method) {
			if (method.Length == 0) {
				return;
			}
			var target = m_Args[key + "target"] as GameObject ?? gameObject;
			if (m_Type == "value" && m_Current != null) {
				target.SendMessage(method, m_Current, SendMessageOptions.DontRequireReceiver);
			} else {
				// Any onstartparams, onupdateparams or oncompleteparams entry is ignored here,
				// whereas iTween sends it as the message argument.
				target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
			}
		} else if (callback is Delegate action) {
			var parameters = action.Method.GetParameters();
			if (parameters.Length == 0) {
				action.DynamicInvoke();
				return;
			}
			Type type = parameters[0].ParameterType;
			object arg = m_Current != null && type.IsInstanceOfType(m_Current) ? m_Current : (type.IsValueType ? Activator.CreateInstance(type) : null);
			action.DynamicInvoke(arg);
		}
	}

	// the eased fraction for a fraction t of the time
	private static float Ease(EaseType ease, float t)
	{
		const float back = 1.70158f;
		switch (ease) {
		case EaseType.easeInQuad:		return t * t;
		case EaseType.easeOutQuad:		return t * (2f - t);
		case EaseType.easeInOutQuad:	return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeInQuint:		return t * t * t * t * t;
		case EaseType.easeInSine:		return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EaseType.easeInOutSine:	return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
		case EaseType.easeInExpo:		return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case EaseType.easeOutExpo:		return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInBack:		return t * t * ((back + 1f) * t - back);
		case EaseType.easeOutBack:		t -= 1f; return t * t * ((back + 1f) * t + back) + 1f;
		case EaseType.easeInOutBack:
			const float s = back * 1.525f;
			t *= 2f;
			if (t < 1f) return t * t * ((s + 1f) * t - s) / 2f;
			t -= 2f;
			return (t * t * ((s + 1f) * t + s) + 2f) / 2f;
		case EaseType.easeOutElastic:
			if (t <= 0f || t >= 1f) return t;
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
		default:						return t;
		}
	}
}
