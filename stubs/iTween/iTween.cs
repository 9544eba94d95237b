// Stand-in for the iTween animation library: a tween is a component on its object that moves the
// value over its time (after its delay) with its ease, sends onupdate each frame, then oncomplete
// (with oncompleteparams) to oncompletetarget or its own object, and removes itself. A looping tween
// runs until StopByName.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		/// <summary>
		/// The list ends at easeInOutElastic. iTween's own EaseType also has punch, which this stub
		/// lacks.
		/// </summary>
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic
	}
	public enum LoopType { none, loop, pingPong }

	enum Kind { MoveTo, MoveBy, ScaleTo, ScaleFrom, RotateTo, ValueTo }

	Kind kind;
	Hashtable args;
	public string tweenName;
	float time = 1, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	bool local, unscaled, begun, reverse;
	Vector3 from, to, applied;
	float fromValue, toValue;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ValueTo); }

	public static void StopByName(string name)
	{
		foreach (iTween t in FindObjectsOfType<iTween>())
			if (t.tweenName == name) Destroy(t);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		if (args.Contains("name")) t.tweenName = (string)args["name"];
		// Only time is read. iTween also accepts speed in place of time, which this stub ignores,
		// so a speed-only tween runs for the default one second.
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) t.ease = (EaseType)args["easetype"];
		if (args.Contains("looptype")) t.loop = (LoopType)args["looptype"];
		t.local = args.Contains("islocal") && (bool)args["islocal"];
		t.unscaled = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		if (kind == Kind.ScaleFrom)
		{
			t.to = target.transform.localScale;
			target.transform.localScale = (Vector3)args["scale"];
		}
	}

	Vector3 Current
	{
		get
		{
			switch (kind)
			{
				case Kind.MoveTo: return local ? transform.localPosition : transform.position;
				case Kind.RotateTo: return local ? transform.localEulerAngles : transform.eulerAngles;
				default: return transform.localScale;
			}
		}
		set
		{
			switch (kind)
			{
				case Kind.MoveTo: if (local) transform.localPosition = value; else transform.position = value; break;
				case Kind.RotateTo: if (local) transform.localEulerAngles = value; else transform.eulerAngles = value; break;
				default: transform.localScale = value; break;
			}
		}
	}

	void Begin()
	{
		begun = true;
		switch (kind)
		{
			case Kind.MoveTo: from = Current; to = (Vector3)args["position"]; break;
			case Kind.MoveBy: from = Vector3.zero; to = (Vector3)args["amount"]; break;
			case Kind.ScaleTo: from = Current; to = (Vector3)args["scale"]; break;
			case Kind.ScaleFrom: from = Current; break;
			case Kind.RotateTo:
				// Each angle turns the short way round.
				from = Current; to = (Vector3)args["rotation"];
				for (int i = 0; i < 3; i++) to[i] = from[i] + Mathf.Repeat(to[i] - from[i] + 180, 360) - 180;
				break;
			case Kind.ValueTo: fromValue = Convert.ToSingle(args["from"]); toValue = Convert.ToSingle(args["to"]); break;
		}
	}

	void Update()
	{
		elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun) Begin();
		float p = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
		Apply(Ease(ease, reverse ? 1 - p : p));
		if (p < 1) return;
		if (loop != LoopType.none)
		{
			elapsed = delay;
			if (loop == LoopType.pingPong) reverse = !reverse;
			return;
		}
		if (args.Contains("oncomplete"))
		{
			GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
		Destroy(this);
	}

	void Apply(float e)
	{
		if (kind == Kind.ValueTo)
		{
			// onupdate always goes to the tween's own object, while iTween sends it to
			// onupdatetarget when that is given. Only floats are tweened here; iTween's ValueTo
			// also takes vectors and colours.
			if (args.Contains("onupdate")) gameObject.SendMessage((string)args["onupdate"], fromValue + (toValue - fromValue) * e, SendMessageOptions.DontRequireReceiver);
			return;
		}
		Vector3 v = from + (to - from) * e;
		if (kind == Kind.MoveBy)
		{
			// Without a space argument the move is in world space, whereas iTween's default for
			// MoveBy is Space.Self.
			transform.Translate(v - applied, args.Contains("space") ? (Space)args["space"] : Space.World);
			applied = v;
		}
		else Current = v;
	}

	static float Ease(EaseType type, float t)
	{
		string n = type.ToString();
		if (type == EaseType.linear) return t;
		if (type == EaseType.spring) return t + Mathf.Sin(t * Mathf.PI * 2.5f) * Mathf.Pow(1 - t, 2.2f) * 0.5f;
		Func<float, float> easeIn = In(n.Replace("easeInOut", "").Replace("easeIn", "").Replace("easeOut", ""));
		if (n.StartsWith("easeInOut")) return t < 0.5f ? easeIn(2 * t) / 2 : 1 - easeIn(2 - 2 * t) / 2;
		if (n.StartsWith("easeOut")) return 1 - easeIn(1 - t);
		return easeIn(t);
	}

	// The "in" curve of each family; "out" mirrors it and "inOut" joins both halves.
	static Func<float, float> In(string family)
	{
		switch (family)
		{
			case "Quad": return t => t * t;
			case "Cubic": return t => t * t * t;
			case "Quart": return t => t * t * t * t;
			case "Quint": return t => t * t * t * t * t;
			case "Sine": return t => 1 - Mathf.Cos(t * Mathf.PI / 2);
			case "Expo": return t => t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
			case "Circ": return t => 1 - Mathf.Sqrt(1 - t * t);
			case "Back": return t => t * t * (2.70158f * t - 1.70158f);
			case "Elastic": return t => t == 0 || t == 1 ? t : -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1.075f) * 2 * Mathf.PI / 0.3f);
			default: return t => 1 - BounceOut(1 - t);
		}
	}
	static float BounceOut(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
	}
}
