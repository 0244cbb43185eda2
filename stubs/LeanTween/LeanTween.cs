// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType): tweens of values, position, rotation
// and scale, run by the frame loop (Engine.UpdateHooks) on scaled time, or on unscaled time with
// setUseEstimatedTime(true). Delay, ease, loops (clamp, pingPong, repeat counts), onUpdate,
// onComplete and cancel as the callers use them. Cleared on Engine.ResetHooks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	notUsed, once, clamp, pingPong, linear, easeOutSine, easeInBack, easeOutBack
}

public static class LeanTween
{
	static List<LTDescr> tweens = new List<LTDescr>();

	static LeanTween()
	{
		Engine.UpdateHooks += Update;
		Engine.ResetHooks += () => tweens.Clear();
	}

	public static LTDescr value(GameObject go, float from, float to, float time)
	{
		LTDescr d = Add(go, time);
		d.apply = r => d.onUpdate?.Invoke(from + (to - from) * r);
		return d;
	}

	public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time)
	{
		LTDescr d = value(go, from, to, time);
		d.onUpdate = callback;
		return d;
	}

	public static LTDescr value(GameObject go, Action<Vector3> callback, Vector3 from, Vector3 to, float time)
	{
		LTDescr d = Add(go, time);
		d.apply = r => callback(from + (to - from) * r);
		return d;
	}

	public static LTDescr value(GameObject go, Action<Color> callback, Color from, Color to, float time)
	{
		LTDescr d = Add(go, time);
		d.apply = r => callback(new Color(from.r + (to.r - from.r) * r, from.g + (to.g - from.g) * r, from.b + (to.b - from.b) * r, from.a + (to.a - from.a) * r));
		return d;
	}

	public static LTDescr move(GameObject go, Vector3 to, float time)
	{
		LTDescr d = Add(go, time);
		Vector3 from = Vector3.zero;
		d.start = () => from = go.transform.position;
		d.apply = r => go.transform.position = from + (to - from) * r;
		return d;
	}

	public static LTDescr moveLocalX(GameObject go, float to, float time)
	{
		LTDescr d = Add(go, time);
		float from = 0f;
		d.start = () => from = go.transform.localPosition.x;
		d.apply = r =>
		{
			Vector3 p = go.transform.localPosition;
			p.x = from + (to - from) * r;
			go.transform.localPosition = p;
		};
		return d;
	}

	/// <summary>Turns the euler angles to the target, each the short way round.</summary>
	public static LTDescr rotate(GameObject go, Vector3 to, float time)
	{
		LTDescr d = Add(go, time);
		Vector3 from = Vector3.zero, delta = Vector3.zero;
		d.start = () =>
		{
			from = go.transform.eulerAngles;
			delta = new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
		};
		d.apply = r => go.transform.eulerAngles = from + delta * r;
		return d;
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		LTDescr d = Add(go, time);
		Vector3 from = Vector3.one;
		d.start = () => from = go.transform.localScale;
		d.apply = r => go.transform.localScale = from + (to - from) * r;
		return d;
	}

	/// <summary>Turns by the angle about the local axis over the time; each loop turns again.</summary>
	public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time)
	{
		LTDescr d = Add(go, time);
		float done = 0f;
		d.repeat = () => done = 0f;
		d.apply = r =>
		{
			go.transform.Rotate(axis, add * r - done);
			done = add * r;
		};
		return d;
	}

	public static LTDescr delayedCall(float delay, Action callback)
	{
		LTDescr d = Add(null, delay);
		d.onComplete = callback;
		return d;
	}

	public static void cancel(GameObject go)
	{
		cancel(go, false);
	}

	/// <summary>Stops the object's tweens; with callOnComplete their onComplete runs.</summary>
	public static void cancel(GameObject go, bool callOnComplete)
	{
		List<LTDescr> gone = tweens.FindAll(d => On(d, go));
		foreach (LTDescr d in gone)
		{
			d.done = true;
			tweens.Remove(d);
		}
		if (callOnComplete)
		{
			foreach (LTDescr d in gone)
			{
				d.onComplete?.Invoke();
			}
		}
	}

	public static bool isTweening(GameObject go)
	{
		return tweens.Exists(d => On(d, go));
	}

	static bool On(LTDescr d, GameObject go)
	{
		return (object)go != null && ReferenceEquals(d.target, go);
	}

	static LTDescr Add(GameObject go, float time)
	{
		LTDescr d = new LTDescr { target = go, time = time, frame = Engine.Frame };
		tweens.Add(d);
		return d;
	}

	static void Update()
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (d.done || d.frame == Engine.Frame)
			{
				continue;
			}
			if ((object)d.target != null && d.target == null)
			{
				tweens.Remove(d);
				continue;
			}
			try
			{
				d.Advance(d.estimated ? Time.unscaledDeltaTime : Time.deltaTime);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			if (d.done)
			{
				tweens.Remove(d);
			}
		}
	}
}

/// <summary>One tween; the setters chain.</summary>
public class LTDescr
{
	internal GameObject target;
	internal float time, delay, passed;
	internal int frame;
	internal int loops = 1; // passes left; -1 for ever
	internal bool estimated, started, done, backwards, completeOnRepeat;
	internal LeanTweenType ease = LeanTweenType.linear, loopType = LeanTweenType.once;
	internal Action start, repeat, onComplete;
	internal Action<float> apply, onUpdate;

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { estimated = useEstimatedTime; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnCompleteOnRepeat(bool isOn) { completeOnRepeat = isOn; return this; }

	/// <summary>A loop type without a count loops for ever.</summary>
	public LTDescr setLoopType(LeanTweenType loopType)
	{
		this.loopType = loopType;
		if (loopType != LeanTweenType.once && loops == 1)
		{
			loops = -1;
		}
		return this;
	}

	public LTDescr setRepeat(int repeat)
	{
		loops = repeat;
		if (loopType == LeanTweenType.once)
		{
			loopType = LeanTweenType.clamp;
		}
		return this;
	}

	/// <summary>Back and forth; a count of 0 or less is for ever, else that many round trips.</summary>
	public LTDescr setLoopPingPong(int loops)
	{
		loopType = LeanTweenType.pingPong;
		this.loops = loops > 0 ? loops * 2 : -1;
		return this;
	}

	internal void Advance(float dt)
	{
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return;
			}
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			started = true;
			start?.Invoke();
		}
		passed += dt;
		if (passed < time)
		{
			Apply(passed / time);
			return;
		}
		Apply(1f);
		if (done)
		{
			return;
		}
		if (loops > 0)
		{
			loops--;
		}
		if (loops == 0)
		{
			done = true;
			onComplete?.Invoke();
			return;
		}
		passed = time > 0f ? Mathf.Min(passed - time, time) : 0f;
		if (loopType == LeanTweenType.pingPong)
		{
			backwards = !backwards;
		}
		else
		{
			repeat?.Invoke();
		}
		if (completeOnRepeat)
		{
			onComplete?.Invoke();
		}
	}

	void Apply(float ratio)
	{
		if (apply == null)
		{
			return;
		}
		float t = backwards ? 1f - ratio : ratio;
		const float s = 1.70158f;
		switch (ease)
		{
			// Only these three curves besides linear are computed. LeanTween itself offers many
			// more ease types, which this enum leaves out.
			case LeanTweenType.easeOutSine: t = Mathf.Sin(t * Mathf.PI / 2f); break;
			case LeanTweenType.easeInBack: t = t * t * ((s + 1f) * t - s); break;
			case LeanTweenType.easeOutBack: t -= 1f; t = t * t * ((s + 1f) * t + s) + 1f; break;
		}
		apply(t);
	}
}
