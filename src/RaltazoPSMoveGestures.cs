using System;
using UnityEngine;

/// <summary>
/// The pointer layer. A cursor follows the mouse, or in cursor mode (RaltazoInput.useCursor) the
/// pad's pointer (tracker.OnPointerUpdate) and the left stick (Axis1). Cross raises OnCrossPress with the cursor position (the mouse position in
/// touch/mouse mode). In cursor mode Cross also casts like a finger on the cursor, judged on
/// release: a press that stayed put is a tap, one held still for RaltazoGestures.HoldTime casts the
/// ice at once, and one dragged further than dragThreshold is a swipe from the press point to the
/// release point. Each update with steering input (stick, else the arrows) raises OnCursorUpdate.
/// While the resolution or settings screen is on, the stick only steers those screens.
/// Rear-touch ice (RaltazoPSVitaBackTouchGestures) is cast here too. No pad motor exists on this
/// machine: SetVibration records and logs the request.
/// </summary>
public class RaltazoPSMoveGestures : MonoBehaviour
{
	public enum Vibration { Short, Medium, Long }

	public static RaltazoPSMoveGestures Instance { get; private set; }

	public event Action<Vector2> OnCrossPress;
	public event Action<Vector2> OnCursorUpdate;

	public bool resolutionOn;
	public bool settingsOn;

	/// <summary>Cursor speed in pixels per second with the stick fully pushed.</summary>
	public float cursorSpeed = 600f;
	public float stickDeadZone = 0.25f;
	/// <summary>Pixels the cursor must travel with Cross held for the press to be a swipe.</summary>
	public float dragThreshold = 30f;
	/// <summary>Pixels the cursor may drift and still count as held still.</summary>
	public float stillTolerance = 5f;
	/// <summary>The pad's pointer; in cursor mode the cursor follows it.</summary>
	public RaltazoPSMoveTracker tracker;
	/// <summary>Screen pixels from the screen's centre per unit of the tracked pointer.</summary>
	public float pointerPixels = 1000f;

	public Vector2 CursorPosition { get; private set; }
	public Vibration LastVibration { get; private set; }
	public int LastVibrationTimes { get; private set; }

	RaltazoInput input;
	RaltazoPSMoveTracker hookedTracker;
	bool pressing;
	bool pressSpent;
	/// <summary>The spells were locked when Cross went down (e.g. the press that closes a lesson's bubble).</summary>
	bool pressLocked;
	Vector2 pressStart;
	Vector2 stillPoint;
	float stillSince;

	void Awake()
	{
		Instance = this;
		CursorPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
	}

	void OnEnable()
	{
		RaltazoPSVitaBackTouchGestures.OnIceTrigger += OnBackTouchIce;
		Hook();
	}

	void OnDisable()
	{
		RaltazoPSVitaBackTouchGestures.OnIceTrigger -= OnBackTouchIce;
		Unhook();
		pressing = false;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		Hook();

		Vector2 stick = Stick();
		bool screenSteering = resolutionOn || settingsOn;

		if (!RaltazoInput.useCursor)
		{
			CursorPosition = Input.mousePosition;
		}
		else if (!screenSteering)
		{
			Vector2 p = CursorPosition + stick * (cursorSpeed * Time.unscaledDeltaTime);
			CursorPosition = new Vector2(Mathf.Clamp(p.x, 0f, Screen.width), Mathf.Clamp(p.y, 0f, Screen.height));
		}

		Vector2 steering = stick != Vector2.zero ? stick : Arrows();
		if (steering != Vector2.zero && OnCursorUpdate != null)
		{
			OnCursorUpdate(steering);
		}

		UpdatePress();
	}

	void Hook()
	{
		if (tracker != hookedTracker)
		{
			if ((object)hookedTracker != null)
			{
				hookedTracker.OnPointerUpdate -= OnPointerUpdate;
			}
			hookedTracker = tracker;
			if (tracker != null)
			{
				tracker.OnPointerUpdate += OnPointerUpdate;
			}
		}
		if (input == RaltazoInput.Instance)
		{
			return;
		}
		Unhook();
		input = RaltazoInput.Instance;
		if (input != null)
		{
			input.OnButtonPress += OnButtonPress;
		}
	}

	void Unhook()
	{
		if ((object)input != null)
		{
			input.OnButtonPress -= OnButtonPress;
		}
		input = null;
	}

	void OnPointerUpdate(RaltazoInput.PSMoveStructure move)
	{
		if (!RaltazoInput.useCursor || resolutionOn || settingsOn)
		{
			return;
		}
		Vector2 p = new Vector2(Screen.width * 0.5f + move.Position.x * pointerPixels, Screen.height * 0.5f + move.Position.y * pointerPixels);
		CursorPosition = new Vector2(Mathf.Clamp(p.x, 0f, Screen.width), Mathf.Clamp(p.y, 0f, Screen.height));
	}

	void OnButtonPress(RaltazoInput.Button button)
	{
		if (button != RaltazoInput.Button.PS_Cross || resolutionOn || settingsOn || LockInteraction.LockedInput())
		{
			return;
		}
		Vector2 at = RaltazoInput.useCursor ? CursorPosition : (Vector2)Input.mousePosition;
		if (OnCrossPress != null)
		{
			OnCrossPress(at);
		}
		// A press that began in a menu (e.g. the one that starts a stage, or the pause menu) is not a cast.
		if (RaltazoInput.useCursor && GameCycle.playing && !GameCycle.paused)
		{
			pressing = true;
			pressSpent = false;
			pressLocked = LockInteraction.LockAllSpells;
			pressStart = at;
			stillPoint = at;
			stillSince = Time.realtimeSinceStartup;
		}
	}

	void UpdatePress()
	{
		if (!pressing)
		{
			return;
		}
		if (!RaltazoInput.useCursor || resolutionOn || settingsOn)
		{
			pressing = false;
			return;
		}
		// A press that began with the spells locked and has freed them (a lesson's bubble closed) casts nothing.
		pressSpent |= pressLocked && !LockInteraction.LockAllSpells;
		Vector2 at = CursorPosition;
		float now = Time.realtimeSinceStartup;
		if ((at - stillPoint).magnitude > stillTolerance)
		{
			stillPoint = at;
			stillSince = now;
		}

		if (input != null && input.GetButtonState(RaltazoInput.Button.PS_Cross))
		{
			if (!pressSpent && now - stillSince >= RaltazoGestures.HoldTime && (at - pressStart).magnitude < dragThreshold)
			{
				pressSpent = RaltazoGestures.CastHold(at);
			}
			return;
		}

		pressing = false;
		if (pressSpent)
		{
			return;
		}
		Vector2 delta = at - pressStart;
		if (delta.magnitude >= dragThreshold)
		{
			RaltazoGestures.CastSwipe(pressStart, at, RaltazoGestures.DirectionOf(delta));
		}
		else
		{
			RaltazoGestures.CastTap(pressStart);
		}
	}

	Vector2 Stick()
	{
		if (input == null)
		{
			return Vector2.zero;
		}
		Vector2 v = input.GetAxisStick(RaltazoInput.AxisStick.Axis1);
		if (Mathf.Abs(v.x) < stickDeadZone) v.x = 0f;
		if (Mathf.Abs(v.y) < stickDeadZone) v.y = 0f;
		return v;
	}

	Vector2 Arrows()
	{
		if (input == null)
		{
			return Vector2.zero;
		}
		float x = 0f, y = 0f;
		if (input.GetButtonState(RaltazoInput.Button.RightArrow) || input.GetButtonState(RaltazoInput.Button.RightArrowAxis1)) x += 1f;
		if (input.GetButtonState(RaltazoInput.Button.LeftArrow) || input.GetButtonState(RaltazoInput.Button.LeftArrowAxis1)) x -= 1f;
		if (input.GetButtonState(RaltazoInput.Button.UpArrow) || input.GetButtonState(RaltazoInput.Button.UpArrowAxis1)) y += 1f;
		if (input.GetButtonState(RaltazoInput.Button.DownArrow) || input.GetButtonState(RaltazoInput.Button.DownArrowAxis1)) y -= 1f;
		return new Vector2(x, y);
	}

	void OnBackTouchIce(Vector3 screenPos, Vector3 worldPoint)
	{
		RaltazoGestures.CastIce(worldPoint);
	}

	/// <summary>Drops a Cross drag in progress and stops the sticks.</summary>
	public void ResetScroll()
	{
		pressing = false;
		ResetAxisStick();
	}

	/// <summary>Zeroes both sticks on RaltazoInput, so whatever they drive (camera, cursor) stops.</summary>
	public void ResetAxisStick()
	{
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.SetAxisStick(RaltazoInput.AxisStick.Axis1, Vector2.zero);
			RaltazoInput.Instance.SetAxisStick(RaltazoInput.AxisStick.Axis2, Vector2.zero);
		}
	}

	/// <summary>No pad motor here: keeps the last request and logs it.</summary>
	public void SetVibration(Vibration vibration, int times)
	{
		LastVibration = vibration;
		LastVibrationTimes = times;
		Debug.Log("Vibration: " + vibration + " x" + times);
	}
}
