// Stand-in for the NGUI UI plugin (not the plugin itself): tweens that run on unscaled time.
using System;
using UnityEngine;

/// <summary>Base of the UI scripts that run on real time, whatever Time.timeScale is.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	/// <summary>Seconds of this frame, not scaled by Time.timeScale.</summary>
	protected float RealTimeDelta { get { return Time.unscaledDeltaTime; } }
}

/// <summary>
/// A tween runs while the component is enabled: it waits `delay` seconds (again each time it is
/// enabled, or Reset), then moves its factor between 0 and 1 over `duration` seconds in the
/// current direction and applies the eased factor through OnUpdate. A new component is enabled
/// and plays forward from 0.
/// </summary>
public abstract class UITweener : IgnoreTimeScale
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	const double Epsilon = 1e-6;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	double factor;
	double delayLeft;
	bool delayPending = true;
	int sign = 1;

	// The delay is read on the first frame of a run, so a value set just after AddComponent counts.
	void OnEnable() { delayPending = true; }

	void Update()
	{
		double delta = RealTimeDelta;
		if (delayPending) { delayPending = false; delayLeft = delay; }
		if (delayLeft > 0)
		{
			delayLeft -= delta;
			if (delayLeft > Epsilon) return;
			delta = Math.Max(0, -delayLeft);
			delayLeft = 0;
		}
		factor += (duration > 0f ? delta / duration : 1.0) * sign;

		bool finished = false;
		switch (style)
		{
			case Style.Once:
				if (sign > 0 && factor >= 1 - Epsilon) { factor = 1; finished = true; }
				else if (sign < 0 && factor <= Epsilon) { factor = 0; finished = true; }
				break;
			case Style.Loop:
				if (factor > 1 || factor < 0) factor -= Math.Floor(factor);
				break;
			case Style.PingPong:
				if (factor > 1) { factor = Math.Max(0, 2 - factor); sign = -1; }
				else if (factor < 0) { factor = Math.Min(1, -factor); sign = 1; }
				break;
		}
		Sample((float)factor, finished);
		if (!finished) return;

		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Applies the given raw factor (eased by `method`) without changing the tween's state.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: f = f * f; break;
			case Method.EaseOut: f = 1f - (1f - f) * (1f - f); break;
			case Method.EaseInOut: f = f * f * (3f - 2f * f); break;
		}
		OnUpdate(f, isFinished);
	}

	/// <summary>Plays forward (towards `to`) or in reverse (towards `from`) from where it is.</summary>
	public void Play(bool forward)
	{
		sign = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>
	/// Plays the other way: at the start it plays forward, at the end in reverse, and midway it
	/// turns round.
	/// </summary>
	public void Toggle()
	{
		if (factor <= 0) sign = 1;
		else if (factor >= 1) sign = -1;
		else sign = -sign;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction, applies it and waits `delay` again.</summary>
	public void Reset()
	{
		factor = sign > 0 ? 0 : 1;
		delayPending = true;
		Sample((float)factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Shared by the Begin methods: gets or adds the tween and restarts it forward from 0.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.factor = 0;
		tween.sign = 1;
		tween.delayPending = true;
		tween.enabled = true;
		return tween;
	}

	/// <summary>For a Begin with no duration: applies the end at once and stops.</summary>
	protected void EndNow()
	{
		factor = 1;
		Sample(1f, true);
		enabled = false;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { scale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = tween.scale;
		tween.to = scale;
		if (duration <= 0f) tween.EndNow();
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { position = Vector3.Lerp(from, to, factor); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>The colour of the UIWidget on this object, else of its renderer's material.</summary>
	public Color color
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) return widget.color;
			Renderer r = GetComponent<Renderer>();
			return r != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) { widget.color = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null) r.material.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

}
