using System;
using UnityEngine;

/// <summary>
/// The input hub. The controller objects under it (RaltazoPS3MoveBall, RaltazoVitaController,
/// RaltazoPS3Controller, RaltazoMouseController) write button, trigger and stick states here;
/// listeners get one OnButtonPress per press and an update only when a trigger or stick value
/// changes. No motion controller is tracked on this machine, so the mouse stands in for its pointer.
/// </summary>
public class RaltazoInput : MonoBehaviour
{
	public enum Button
	{
		Start, Select,
		PS_Cross, PS_Circle, PS_Triangle, PS_Square,
		PS_L1, PS_R1, PS_L2, PS_R2,
		Axis1, Axis2,
		LeftArrow, RightArrow, UpArrow, DownArrow,
		LeftArrowAxis1, RightArrowAxis1, UpArrowAxis1, DownArrowAxis1
	}

	public enum AxisSingle { PS_L2, PS_R2 }

	/// <summary>Axis1: left stick (cursor, menus); Axis2: right stick or WASD (camera).</summary>
	public enum AxisStick { Axis1, Axis2 }

	public enum JoystickID { _1, _2, _3, _4 }

	public class PSMoveStructure
	{
		public Vector3 Position;
		public Quaternion Rotation = Quaternion.identity;
	}

	/// <summary>
	/// True in cursor mode (gamepad: a stick-driven cursor and button navigation in menus), false
	/// in touch/mouse mode. Follows the saved scheme (pcUseKeyboard false = cursor) whenever that
	/// setting is first seen or changes.
	/// </summary>
	public static bool useCursor;

	public static RaltazoInput Instance { get; private set; }

	public event Action<Button> OnButtonPress;
	public event Action<AxisSingle, float> OnAxisSingleUpdate;
	public event Action<AxisStick, Vector2> OnAxisStickUpdate;
	public event Action<PSMoveStructure> OnPSMovePointerUpdate;

	/// <summary>Pointer units per screen pixel when the mouse stands in for the motion controller.</summary>
	public float pointerUnitsPerPixel = 0.01f;

	readonly bool[] buttons = new bool[Enum.GetValues(typeof(Button)).Length];
	readonly float[] singles = new float[Enum.GetValues(typeof(AxisSingle)).Length];
	readonly Vector2[] sticks = new Vector2[Enum.GetValues(typeof(AxisStick)).Length];
	bool joystickActive;
	bool bossPresentation;
	bool? keyboardScheme;
	Vector3 lastMouse;

	/// <summary>
	/// Set by the bosses during their entrance; the controllers stop writing input meanwhile. Turning
	/// it on zeroes the sticks and triggers so nothing keeps moving through the presentation.
	/// </summary>
	public bool OnBossPresentation
	{
		get { return bossPresentation; }
		set
		{
			if (value && !bossPresentation)
			{
				SetAxisStick(AxisStick.Axis1, Vector2.zero);
				SetAxisStick(AxisStick.Axis2, Vector2.zero);
				SetAxisSingle(AxisSingle.PS_L2, 0f);
				SetAxisSingle(AxisSingle.PS_R2, 0f);
			}
			bossPresentation = value;
		}
	}

	/// <summary>The value last given to SetJoystickActive.</summary>
	public bool IsActive
	{
		get { return joystickActive; }
	}

	void Awake()
	{
		Instance = this;
		lastMouse = Input.mousePosition;
		RaltazoGestures.ResetFingers();
		ApplySavedScheme();
		GameCycle.OnGameFinished += EndPresentation;
		GameCycle.OnGameUnloaded += EndPresentation;
	}

	void OnDestroy()
	{
		GameCycle.OnGameFinished -= EndPresentation;
		GameCycle.OnGameUnloaded -= EndPresentation;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		ApplySavedScheme();

		Vector3 mouse = Input.mousePosition;
		if (mouse != lastMouse)
		{
			lastMouse = mouse;
			if (OnPSMovePointerUpdate != null)
			{
				PSMoveStructure move = new PSMoveStructure();
				move.Position = new Vector3(mouse.x - Screen.width * 0.5f, mouse.y - Screen.height * 0.5f, 0f) * pointerUnitsPerPixel;
				OnPSMovePointerUpdate(move);
			}
		}
	}

	// A stage that ends mid-entrance must not leave the controllers muted.
	void EndPresentation()
	{
		bossPresentation = false;
	}

	void ApplySavedScheme()
	{
		SaveDataVita.SaveDataT data = SaveGameVita.Data;
		if (data == null)
		{
			return;
		}
		bool keyboard = data.pcUseKeyboard;
		if (keyboardScheme != keyboard)
		{
			keyboardScheme = keyboard;
			useCursor = !keyboard;
		}
	}

	public void SetJoystickActive(bool active)
	{
		joystickActive = active;
	}

	/// <summary>Stores the state; the up-to-down edge raises OnButtonPress once.</summary>
	public void SetButtonState(Button button, bool down)
	{
		int i = (int)button;
		bool wasDown = buttons[i];
		buttons[i] = down;
		if (down && !wasDown && OnButtonPress != null)
		{
			OnButtonPress(button);
		}
	}

	public void SetAxisSingle(AxisSingle axis, float value)
	{
		int i = (int)axis;
		if (singles[i] == value)
		{
			return;
		}
		singles[i] = value;
		if (OnAxisSingleUpdate != null)
		{
			OnAxisSingleUpdate(axis, value);
		}
	}

	public void SetAxisStick(AxisStick axis, Vector2 value)
	{
		int i = (int)axis;
		if (sticks[i].x == value.x && sticks[i].y == value.y)
		{
			return;
		}
		sticks[i] = value;
		if (OnAxisStickUpdate != null)
		{
			OnAxisStickUpdate(axis, value);
		}
	}

	internal bool GetButtonState(Button button)
	{
		return buttons[(int)button];
	}

	internal Vector2 GetAxisStick(AxisStick axis)
	{
		return sticks[(int)axis];
	}
}
