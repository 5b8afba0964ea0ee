// Stand-in for LeanTween (tweening). Not the plugin's code: written from the game's calls.
// Tweens advance once a frame in the engine stand-in's plugin step, in scaled time unless they use
// estimated (unscaled) time, with the usual easing curves.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps a static list of tween descriptors: each LeanTween call adds one, the host's plugin step
/// advances every tween by a frame and passes the eased ratio to its setter, then runs its
/// completion callback, and a world reset empties the list. A tween reads its start value only when
/// its delay has run out. A tween whose target game object was destroyed is dropped without its
/// callback. Only ten of the library's easing types exist here.
/// </summary>
public enum LeanTweenType
{
	linear, easeOutQuad, easeInQuad, easeInOutQuad, easeOutQuart, easeInOutQuart, easeOutBounce, easeOutExpo, easeOutElastic, easeOutSine
}

public class LTDescr
{
	internal GameObject target;
	internal bool hasTarget, started;
	internal float time, passed, delay;
	internal bool useEstimatedTime, orientToPath;
	internal LeanTweenType ease = LeanTweenType.linear;
	/// <summary>Takes the start value when the tween starts (after its delay), then applies eased values.</summary>
	internal Func<Action<float>> begin;
	Action<float> apply;
	public Action onComplete;

	public LTDescr cancel() { LeanTween.Remove(this); return this; }
	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { this.useEstimatedTime = useEstimatedTime; return this; }
	/// <summary>A spline tween turns its object (about z) to the way it moves.</summary>
	public LTDescr setOrientToPath(bool doesOrient) { orientToPath = doesOrient; return this; }

	/// <summary>Moves on by one frame; true when done.</summary>
	internal bool Step()
	{
		float delta = useEstimatedTime ? LeanTween.UnscaledDelta : Time.deltaTime;
		if (delay > 0f)
		{
			delay -= delta;
			if (delay > 0f) return false;
			delta = -delay;
		}
		if (!started)
		{
			started = true;
			apply = begin == null ? null : begin();
		}
		passed += delta;
		float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		if (apply != null) apply(Ease(ease, ratio));
		return ratio >= 1f;
	}

	static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case LeanTweenType.easeOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
			case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(1f - t, 4);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case LeanTweenType.easeOutElastic:
				return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			case LeanTweenType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static float lastRealtime;
	internal static float UnscaledDelta { get; private set; }

	static LeanTween()
	{
		EngineHost.PluginUpdate += Update;
		EngineHost.WorldReset += () => { tweens.Clear(); lastRealtime = 0f; };
	}

	static void Update()
	{
		UnscaledDelta = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		foreach (LTDescr d in tweens.ToList())
		{
			if (!tweens.Contains(d)) continue;
			if (d.hasTarget && d.target == null) { tweens.Remove(d); continue; }
			bool done = false;
			EngineHost.Call(() => done = d.Step());
			if (!done) continue;
			tweens.Remove(d);
			if (d.onComplete != null) EngineHost.Call(d.onComplete);
		}
	}

	internal static void Remove(LTDescr d) { tweens.Remove(d); }

	/// <summary>A tween of a vector from where it stands when the tween begins to the given one.</summary>
	static LTDescr Towards(GameObject target, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
	{
		return Add(target, time, () =>
		{
			Vector3 from = get();
			return r => set(from + (to - from) * r);
		});
	}

	static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
	{
		if (tweens.Count == 0) lastRealtime = Time.realtimeSinceStartup;
		var d = new LTDescr { target = target, hasTarget = target != null, time = time, begin = begin };
		tweens.Add(d);
		return d;
	}

	static Action<float> Lerp(float from, float to, Action<float> set) { return r => set(from + (to - from) * r); }

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, () => Lerp(from, to, callOnUpdate));
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => Lerp(t.position.x, to, v => t.position = new Vector3(v, t.position.y, t.position.z)));
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => Lerp(t.position.y, to, v => t.position = new Vector3(t.position.x, v, t.position.z)));
	}

	public static LTDescr moveZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => Lerp(t.position.z, to, v => t.position = new Vector3(t.position.x, t.position.y, v)));
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => Lerp(t.localPosition.x, to, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z)));
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => Lerp(t.localPosition.y, to, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z)));
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Towards(gameObject, to, time, () => t.localPosition, v => t.localPosition = v);
	}

	/// <summary>Turns the local Euler angles towards the given ones.</summary>
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Towards(gameObject, to, time, () => t.localEulerAngles, v => t.localEulerAngles = v);
	}

	/// <summary>
	/// Moves along a Catmull-Rom spline: the first and last points only shape it, and it passes
	/// through the others, spending an equal share of the time between each two.
	/// </summary>
	static LTDescr Spline(GameObject gameObject, Vector3[] path, float time, bool local)
	{
		Transform t = gameObject.transform;
		// The points are copied when the tween is made, as the library does.
		Vector3[] pts = (Vector3[])path.Clone();
		LTDescr d = null;
		d = Add(gameObject, time, () =>
		{
			return r =>
			{
				int segments = pts.Length - 3;
				float u = Mathf.Clamp01(r) * segments;
				int i = Math.Min((int)u, segments - 1);
				float f = u - i;
				Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
				Vector3 at = 0.5f * ((2f * p1) + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
				Vector3 from = local ? t.localPosition : t.position;
				if (d.orientToPath && (at - from).magnitude > 1e-4f)
					t.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(at.y - from.y, at.x - from.x) * Mathf.Rad2Deg);
				if (local) t.localPosition = at; else t.position = at;
			};
		});
		return d;
	}

	public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time) { return Spline(gameObject, to, time, false); }
	public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time) { return Spline(gameObject, to, time, true); }

	/// <summary>Turns the object by the given degrees about an axis of its own.</summary>
	public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () =>
		{
			Quaternion from = t.localRotation;
			return r =>
			{
				float h = add * r * Mathf.Deg2Rad / 2f, s = Mathf.Sin(h);
				Vector3 n = axis / axis.magnitude;
				t.localRotation = from * new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
			};
		});
	}

	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => Lerp(t.localEulerAngles.z, to, v => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, v)));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Towards(gameObject, to, time, () => t.position, v => t.position = v);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Towards(gameObject, to, time, () => t.localScale, v => t.localScale = v);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		LTDescr d = Add(gameObject, 0f, null).setDelay(delayTime);
		d.onComplete = callback;
		return d;
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		LTDescr d = Add(null, 0f, null).setDelay(delayTime);
		d.onComplete = callback;
		return d;
	}

	public static bool isTweening(GameObject gameObject) { return tweens.Any(d => d.hasTarget && ReferenceEquals(d.target, gameObject)); }

	public static void cancel(GameObject gameObject) { tweens.RemoveAll(d => d.hasTarget && ReferenceEquals(d.target, gameObject)); }
}
