// Stand-in for LeanTween (tweening). Not the plugin's code: written from the game's calls.
// Tweens advance once a frame in the engine stand-in's plugin step, with real interpolation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { linear }

public class LTDescr
{
	internal GameObject target;
	internal float from, to, time, passed;
	internal Action<float> onUpdateValue;
	public Action onComplete;

	/// <summary>Moves on by one frame; true when done.</summary>
	internal bool Step(float delta)
	{
		passed += delta;
		float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		if (onUpdateValue != null) onUpdateValue(from + (to - from) * ratio);
		return ratio >= 1f;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LeanTween()
	{
		EngineHost.PluginUpdate += Update;
		EngineHost.WorldReset += tweens.Clear;
	}

	static void Update()
	{
		foreach (LTDescr d in tweens.ToList())
		{
			if (!tweens.Contains(d)) continue;
			if (d.target == null) { tweens.Remove(d); continue; }
			if (!d.Step(Time.deltaTime)) continue;
			tweens.Remove(d);
			if (d.onComplete != null) d.onComplete();
		}
	}

	static LTDescr Add(LTDescr d) { tweens.Add(d); return d; }

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(new LTDescr { target = gameObject, from = from, to = to, time = time, onUpdateValue = callOnUpdate });
	}
}
