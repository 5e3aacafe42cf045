// Stand-in for the LeanTween tween plug-in: value and move tweens with the eases the scripts use,
// advanced once a frame by the engine (Engine.LateHooks) and cleared by Engine.Reset.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public enum LeanTweenType { linear, easeOutCubic, easeOutBack }

public class LTDescr
{
	internal GameObject target;
	internal float time, elapsed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action<float> onUpdate;	// receives the eased progress 0..1 (may overshoot)
	internal Action onComplete;

	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }

	internal float Eased(float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutCubic: t = 1 - t; return 1 - t * t * t;
			case LeanTweenType.easeOutBack: const float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1;
			default: return t;
		}
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	[ModuleInitializer]
	internal static void Install()
	{
		Engine.LateHooks.Add(Advance);
		Engine.ResetHooks.Add(tweens.Clear);
	}

	public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time)
	{
		LTDescr d = new LTDescr { target = gameObject, time = time };
		d.onUpdate = p => callback(from + (to - from) * p);
		tweens.Add(d);
		return d;
	}

	// Moves the object's world position to `to`, from where it is when the tween starts.
	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr d = new LTDescr { target = gameObject, time = time };
		Transform tr = gameObject.transform;
		Vector3 from = tr.position;
		d.onUpdate = p => tr.position = from + (to - from) * p;
		tweens.Add(d);
		return d;
	}

	static void Advance()
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (!tweens.Contains(d)) continue;
			if (d.target == null) { tweens.Remove(d); continue; }
			d.elapsed += Time.deltaTime;
			if (d.elapsed < d.time) { d.onUpdate(d.Eased(d.elapsed / d.time)); continue; }
			tweens.Remove(d);
			d.onUpdate(1f);
			if (d.onComplete != null) d.onComplete();
		}
	}
}
