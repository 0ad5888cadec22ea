using UnityEngine;

/// <summary>
/// Fills a sprite (a result star) up to a given amount over time. When the fill reaches 1 the
/// optional full-star object is shown and callWhenFull is sent to eventReceiver (the results
/// screen uses "PlayStarSound"). Like the other result animations it runs on game time, after
/// its delay, and waits while the time scale is 0.
/// </summary>
public class FillSpriteAnimation : MonoBehaviour {

	public UIFilledSprite sprite;
	/// <summary>Seconds for a fill from 0 to 1; shorter fills take a part of it.</summary>
	public float duration = 0.5f;
	/// <summary>Wait before a fill that starts from empty.</summary>
	public float delay;
	public GameObject fullObject;
	public GameObject eventReceiver;
	public string callWhenFull = "PlayStarSound";

	float from;
	float target;
	float time;
	float elapsed;
	float currentDelay;
	// A flag rather than enabled, so a call made before the object is first active still runs.
	bool running;

	/// <summary>
	/// Animates to fill (0..1). From empty, unless fromCurrent: then from the fill shown now and
	/// without the delay.
	/// </summary>
	public void Animate(float fill, bool fromCurrent = false) {
		target = Mathf.Clamp01(fill);
		if (fromCurrent) {
			from = Current;
			currentDelay = 0f;
		} else {
			from = 0f;
			currentDelay = delay;
			Apply(0f);
		}
		time = Mathf.Abs(target - from) * duration;
		elapsed = 0f;
		running = true;
		if (time <= 0f && currentDelay <= 0f) {
			Finish();
		}
	}

	/// <summary>
	/// Shows the fill at once and stops any animation.
	/// </summary>
	public void SetFill(float fill) {
		running = false;
		target = Mathf.Clamp01(fill);
		Apply(target);
	}

	float Current {
		get { return Sprite != null ? Sprite.fillAmount : 0f; }
	}

	UIFilledSprite Sprite {
		get {
			if (sprite == null) {
				sprite = GetComponent<UIFilledSprite>();
			}
			if (sprite == null) {
				sprite = GetComponentInChildren<UIFilledSprite>();
			}
			return sprite;
		}
	}

	void Update() {
		if (!running || Time.timeScale == 0f) {
			return;
		}
		float delta = Time.deltaTime;
		if (currentDelay > 0f) {
			currentDelay -= delta;
			if (currentDelay > 0f) {
				return;
			}
			// Only the part of the frame past the delay counts.
			delta = -currentDelay;
			currentDelay = 0f;
		}
		elapsed += delta;
		if (time <= 0f || elapsed >= time) {
			Finish();
			return;
		}
		Apply(Mathf.Lerp(from, target, elapsed / time));
	}

	void Finish() {
		running = false;
		bool wasFull = Current >= 1f;
		Apply(target);
		if (target >= 1f && !wasFull && eventReceiver != null && !string.IsNullOrEmpty(callWhenFull)) {
			eventReceiver.SendMessage(callWhenFull, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Apply(float fill) {
		if (Sprite != null) {
			Sprite.fillAmount = fill;
		}
		if (fullObject != null) {
			fullObject.SetActive(fill >= 1f);
		}
	}
}
