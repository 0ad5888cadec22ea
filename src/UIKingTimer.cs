using UnityEngine;

/// <summary>
/// The king fight's clock on the HUD. KingAI reports the elapsed part of the fight (0..1) every
/// frame; the bar shows the time left (or the time gone, with showRemaining off), an optional hand
/// turns once over the fight, and the bar takes the warning colour near the end. The int overload
/// is the final call when time is over (1): the bar is set and the time-over object shows.
/// </summary>
public class UIKingTimer : MonoBehaviour
{
	public static UIKingTimer Instance { get; private set; }

	public UIFilledSprite timerBar;
	public bool showRemaining = true;
	/// <summary>Optional clock hand, turned -360 degrees around z over the whole fight.</summary>
	public Transform hand;
	public Color normalColor = Color.white;
	public Color warningColor = new Color(1f, 0.2f, 0.2f);
	/// <summary>Elapsed part of the fight from which the bar takes warningColor.</summary>
	public float warningFrom = 0.8f;
	/// <summary>Shown once the time is over (a label, an effect...).</summary>
	public GameObject timeOverObject;

	private bool timeOver;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	private void OnEnable()
	{
		timeOver = false;
		if (timeOverObject != null)
			timeOverObject.SetActive(false);
		Show(0f);
	}

	/// <summary>The elapsed part of the fight, 0 at the start to 1 when time is over.</summary>
	public void TimerAnimation(float elapsedFraction)
	{
		Show(Mathf.Clamp01(elapsedFraction));
	}

	/// <summary>The last step of the clock: 1 (or more) means the time is over.</summary>
	public void TimerAnimation(int elapsedFraction)
	{
		Show(Mathf.Clamp01(elapsedFraction));
		if (elapsedFraction >= 1 && !timeOver)
		{
			timeOver = true;
			if (timeOverObject != null)
				timeOverObject.SetActive(true);
		}
	}

	private void Show(float fraction)
	{
		if (timerBar != null)
		{
			timerBar.fillAmount = showRemaining ? 1f - fraction : fraction;
			timerBar.color = fraction >= warningFrom ? warningColor : normalColor;
		}
		if (hand != null)
			hand.localRotation = Quaternion.Euler(0f, 0f, -360f * fraction);
	}
}
