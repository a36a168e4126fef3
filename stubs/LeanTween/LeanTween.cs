// Stands in for the LeanTween tweening library (LeanTween, LTDescr, LeanTweenType): own small code holding only
// the calls src/ makes. Tweens really interpolate once per frame, driven by UnityEngine.Engine.FrameEnd.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
	easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
	easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc,
	easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
	easeInElastic, easeOutElastic, easeInOutElastic, easeSpring, easeShake, punch
}

/// <summary>One running tween. The start value is read on its first step (end of the frame it was made in).</summary>
public class LTDescr
{
	internal GameObject owner;
	internal float time, passed;
	internal int madeIn; // Time.frameCount when made
	internal bool started, unscaled, done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action begin;        // reads the start value
	internal Action<float> apply; // sets the value for an eased ratio (0 = start, 1 = target)

	public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
	public LTDescr setIgnoreTimeScale(bool ignore) { unscaled = ignore; return this; }
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	/// <summary>Number of tweens not yet finished.</summary>

	/// <summary>Drops every tween where it stands (tests call it between runs).</summary>
	public static void cancelAll() { foreach (LTDescr t in tweens) t.done = true; tweens.Clear(); }

	public static bool isTweening(GameObject go)
	{
		if (ReferenceEquals(go, null)) return tweens.Count > 0;
		return tweens.Exists(t => ReferenceEquals(t.owner, go));
	}

	// RectTransform moves go through anchoredPosition (z is ignored).
	public static LTDescr move(RectTransform rt, Vector3 to, float time)
	{
		Vector2 from = Vector2.zero;
		return Add(rt.gameObject, time, () => from = rt.anchoredPosition,
			k => rt.anchoredPosition = new Vector2(Lerp(from.x, to.x, k), Lerp(from.y, to.y, k)));
	}

	public static LTDescr scale(RectTransform rt, Vector3 to, float time)
	{
		Vector3 from = Vector3.zero;
		return Add(rt.gameObject, time, () => from = rt.localScale,
			k => rt.localScale = new Vector3(Lerp(from.x, to.x, k), Lerp(from.y, to.y, k), Lerp(from.z, to.z, k)));
	}

	/// <summary>Turns by <paramref name="to"/> degrees about z, from where it stands (180 then -180 turns back).</summary>
	public static LTDescr rotate(RectTransform rt, float to, float time) { return rotateAround(rt, Vector3.forward, to, time); }

	/// <summary>Turns by <paramref name="add"/> degrees about its own axis, from where it stands.</summary>
	public static LTDescr rotateAround(RectTransform rt, Vector3 axis, float add, float time)
	{
		Quaternion from = Quaternion.identity;
		return Add(rt.gameObject, time, () => from = rt.rotation, k => rt.rotation = from * Quaternion.AngleAxis(add * k, axis));
	}

	/// <summary>Alpha of the object's own Image (or other Graphic).</summary>
	public static LTDescr alpha(RectTransform rt, float to, float time) { return ColorTween(rt, false, new Color(0, 0, 0, to), true, time); }

	public static LTDescr textAlpha(RectTransform rt, float to, float time) { return ColorTween(rt, true, new Color(0, 0, 0, to), true, time); }

	/// <summary>Whole colour (alpha too) of the object's own Image (or other Graphic).</summary>
	public static LTDescr color(RectTransform rt, Color to, float time) { return ColorTween(rt, false, to, false, time); }

	public static LTDescr textColor(RectTransform rt, Color to, float time) { return ColorTween(rt, true, to, false, time); }

	public static LTDescr value(GameObject go, Action<Color> callback, Color from, Color to, float time)
	{
		return Add(go, time, () => { }, k => callback(LerpColor(from, to, k)));
	}

	// ---- inside ----

	// The colour of the object's Text (text tweens) or Graphic (Image, RawImage or Text); without one nothing changes.
	static LTDescr ColorTween(RectTransform rt, bool text, Color to, bool onlyAlpha, float time)
	{
		Color from = Color.clear;
		Graphic g = null;
		return Add(rt.gameObject, time, () =>
		{
			g = text ? rt.GetComponent<Text>() : rt.GetComponent<Graphic>();
			if (g != null) from = g.color;
		}, k =>
		{
			if (g == null) return;
			Color c = g.color;
			if (onlyAlpha) c.a = Lerp(from.a, to.a, k); else c = LerpColor(from, to, k);
			g.color = c;
		});
	}

	static LTDescr Add(GameObject owner, float time, Action begin, Action<float> apply)
	{
		UnityEngine.Engine.FrameEnd -= Step; // hook again on every tween, so a reset of the engine's events is harmless
		UnityEngine.Engine.FrameEnd += Step;
		LTDescr t = new LTDescr { owner = owner, time = time, begin = begin, apply = apply, madeIn = Time.frameCount };
		tweens.Add(t);
		return t;
	}

	static void Step()
	{
		if (tweens.Count == 0) return;
		int frame = Time.frameCount;
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.done) continue;
			try
			{
				if (t.owner == null) { Finish(t); continue; } // destroyed
				bool fresh = !t.started;
				if (fresh) { t.started = true; t.begin(); }
				// One made during this frame starts now and gets no time from this frame.
				if (!fresh || t.madeIn != frame) t.passed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				// A sum of float frame times may fall a hair short of the duration.
				if (t.passed >= t.time - 1e-4f) { t.apply(Ease(t.ease, 1f)); Finish(t); }
				else t.apply(Ease(t.ease, t.passed / t.time));
			}
			catch (Exception e) { Finish(t); Debug.LogException(e); } // a game callback's fault is logged, as Unity does
		}
	}

	static void Finish(LTDescr t) { t.done = true; tweens.Remove(t); }

	static float Lerp(float a, float b, float k) { return a + (b - a) * k; }

	static Color LerpColor(Color a, Color b, float k)
	{
		return new Color(Lerp(a.r, b.r, k), Lerp(a.g, b.g, k), Lerp(a.b, b.b, k), Lerp(a.a, b.a, k));
	}

	/// <summary>The eased share (0 at the start, 1 at the end; Back and Elastic overshoot, punch/shake end at 0).</summary>
	public static float Ease(LeanTweenType type, float x)
	{
		const float PI = MathF.PI, S = 1.70158f, S2 = S * 1.525f;
		switch (type)
		{
			case LeanTweenType.easeInQuad: return In(x, 2);
			case LeanTweenType.easeOutQuad: return Out(x, 2);
			case LeanTweenType.easeInOutQuad: return InOut(x, 2);
			case LeanTweenType.easeInCubic: return In(x, 3);
			case LeanTweenType.easeOutCubic: return Out(x, 3);
			case LeanTweenType.easeInOutCubic: return InOut(x, 3);
			case LeanTweenType.easeInQuart: return In(x, 4);
			case LeanTweenType.easeOutQuart: return Out(x, 4);
			case LeanTweenType.easeInOutQuart: return InOut(x, 4);
			case LeanTweenType.easeInQuint: return In(x, 5);
			case LeanTweenType.easeOutQuint: return Out(x, 5);
			case LeanTweenType.easeInOutQuint: return InOut(x, 5);
			case LeanTweenType.easeInSine: return 1 - MathF.Cos(x * PI / 2);
			case LeanTweenType.easeOutSine: return MathF.Sin(x * PI / 2);
			case LeanTweenType.easeInOutSine: return (1 - MathF.Cos(x * PI)) / 2;
			case LeanTweenType.easeInExpo: return x <= 0 ? 0 : MathF.Pow(2, 10 * x - 10);
			case LeanTweenType.easeOutExpo: return x >= 1 ? 1 : 1 - MathF.Pow(2, -10 * x);
			case LeanTweenType.easeInOutExpo:
				return x <= 0 ? 0 : x >= 1 ? 1 : x < 0.5f ? MathF.Pow(2, 20 * x - 10) / 2 : (2 - MathF.Pow(2, 10 - 20 * x)) / 2;
			case LeanTweenType.easeInCirc: return 1 - MathF.Sqrt(Math.Max(0, 1 - x * x));
			case LeanTweenType.easeOutCirc: return MathF.Sqrt(Math.Max(0, 1 - (x - 1) * (x - 1)));
			case LeanTweenType.easeInOutCirc:
				return x < 0.5f ? (1 - MathF.Sqrt(Math.Max(0, 1 - 4 * x * x))) / 2
					: (1 + MathF.Sqrt(Math.Max(0, 1 - (2 * x - 2) * (2 * x - 2)))) / 2;
			case LeanTweenType.easeOutBounce: return Bounce(x);
			case LeanTweenType.easeInBounce: return 1 - Bounce(1 - x);
			case LeanTweenType.easeInOutBounce: return x < 0.5f ? (1 - Bounce(1 - 2 * x)) / 2 : (1 + Bounce(2 * x - 1)) / 2;
			case LeanTweenType.easeInBack: return x * x * ((S + 1) * x - S);
			case LeanTweenType.easeOutBack: { float y = x - 1; return 1 + y * y * ((S + 1) * y + S); }
			case LeanTweenType.easeInOutBack:
				return x < 0.5f ? (2 * x) * (2 * x) * ((S2 + 1) * 2 * x - S2) / 2
					: ((2 * x - 2) * (2 * x - 2) * ((S2 + 1) * (2 * x - 2) + S2) + 2) / 2;
			case LeanTweenType.easeInElastic:
				return x <= 0 ? 0 : x >= 1 ? 1 : -MathF.Pow(2, 10 * x - 10) * MathF.Sin((10 * x - 10.75f) * 2 * PI / 3);
			case LeanTweenType.easeOutElastic:
				return x <= 0 ? 0 : x >= 1 ? 1 : MathF.Pow(2, -10 * x) * MathF.Sin((10 * x - 0.75f) * 2 * PI / 3) + 1;
			case LeanTweenType.easeInOutElastic:
				return x <= 0 ? 0 : x >= 1 ? 1 : x < 0.5f
					? -MathF.Pow(2, 20 * x - 10) * MathF.Sin((20 * x - 11.125f) * 2 * PI / 4.5f) / 2
					: MathF.Pow(2, -20 * x + 10) * MathF.Sin((20 * x - 11.125f) * 2 * PI / 4.5f) / 2 + 1;
			case LeanTweenType.easeSpring: return 1 - MathF.Cos(2.5f * PI * x) * MathF.Exp(-6 * x);
			case LeanTweenType.punch: return MathF.Sin(3 * PI * x) * (1 - x);   // out to the target and back
			case LeanTweenType.easeShake: return MathF.Sin(4 * PI * x) * (1 - x); // both ways, back to the start
			default: return x; // linear, notUsed
		}
	}

	static float In(float x, int p) { return MathF.Pow(x, p); }
	static float Out(float x, int p) { return 1 - MathF.Pow(1 - x, p); }
	static float InOut(float x, int p) { return x < 0.5f ? MathF.Pow(2 * x, p) / 2 : 1 - MathF.Pow(2 - 2 * x, p) / 2; }

	static float Bounce(float x)
	{
		const float n = 7.5625f, d = 2.75f;
		if (x < 1 / d) return n * x * x;
		if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
		if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
		x -= 2.625f / d; return n * x * x + 0.984375f;
	}
}
