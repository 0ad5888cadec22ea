/*
 * Turns keyboard-and-mouse or gamepad input into button, trigger and stick values on the parent
 * RaltazoInput once per frame, after all Update calls have run. Awake first fills the per-joystick
 * key codes from the Joystick field and then finds the parent. LateUpdate reads the keyboard
 * setting from SaveGameVita every frame. On the gamepad path it applies dead zones to the analog
 * triggers, d-pad axes and both sticks before writing them. Several keyboard bindings only
 * register while GameCycle.playing is true.
 */
using UnityEngine;

/// <summary>
/// Feeds keyboard-and-mouse or gamepad state into the parent's RaltazoInput each LateUpdate; IsActive
/// is always true, so the parent always sees this joystick as active.
/// </summary>
public class RaltazoPS3MoveBall : MonoBehaviour {
    private RaltazoInput parentInput;

    /// <summary>
    /// These codes are filled by InitializeJoystickKeycodes from the Joystick field; if Joystick
    /// matches none of the four cases, they keep their default value, KeyCode.None.
    /// </summary>
    private KeyCode PS_Cross_keycode;
    private KeyCode PS_Circle_keycode;
    private KeyCode PS_Triangle_keycode;
    private KeyCode PS_Square_keycode;

    private KeyCode PS_L1_keycode;
    private KeyCode PS_R1_keycode;

    private KeyCode PS_LT_keycode;
    private KeyCode PS_RT_keycode;

    private KeyCode Start_keycode;
    private KeyCode Select_keycode;

    private KeyCode Axis1_keycode;
    private KeyCode Axis2_keycode;

    private KeyCode up;
    private KeyCode down;
    private KeyCode left;
    private KeyCode right;

    /// <summary>
    /// This is read only once, in Awake, so changing it at runtime does not change the key codes
    /// already chosen.
    /// </summary>
    public RaltazoInput.JoystickID Joystick;



    public bool IsActive
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Every case uses the same button numbers and differs only in the joystick prefix: Cross is
    /// button 0, Start is 7 and the stick clicks are 8 and 9. Case _1 uses the plain
    /// JoystickButtonN codes, which Unity reports for any connected joystick, not just the first
    /// one.
    /// </summary>
    private void InitializeJoystickKeycodes()
    {
        switch (Joystick)
        {
            case RaltazoInput.JoystickID._1:
                PS_Cross_keycode = KeyCode.JoystickButton0;
                PS_Circle_keycode = KeyCode.JoystickButton1;
                PS_Square_keycode = KeyCode.JoystickButton2;
                PS_Triangle_keycode = KeyCode.JoystickButton3;
                Axis1_keycode = KeyCode.JoystickButton8;
                Axis2_keycode = KeyCode.JoystickButton9;
                PS_L1_keycode = KeyCode.JoystickButton4;
                PS_R1_keycode = KeyCode.JoystickButton5;
                Start_keycode = KeyCode.JoystickButton7;
                Select_keycode = KeyCode.JoystickButton6;
                break;

            case RaltazoInput.JoystickID._2:
                PS_Cross_keycode = KeyCode.Joystick2Button0;
                PS_Circle_keycode = KeyCode.Joystick2Button1;
                PS_Square_keycode = KeyCode.Joystick2Button2;
                PS_Triangle_keycode = KeyCode.Joystick2Button3;
                Axis1_keycode = KeyCode.Joystick2Button8;
                Axis2_keycode = KeyCode.Joystick2Button9;
                PS_L1_keycode = KeyCode.Joystick2Button4;
                PS_R1_keycode = KeyCode.Joystick2Button5;
                Start_keycode = KeyCode.Joystick2Button7;
                Select_keycode = KeyCode.Joystick2Button6;
                break;

            case RaltazoInput.JoystickID._3:
                PS_Cross_keycode = KeyCode.Joystick3Button0;
                PS_Circle_keycode = KeyCode.Joystick3Button1;
                PS_Square_keycode = KeyCode.Joystick3Button2;
                PS_Triangle_keycode = KeyCode.Joystick3Button3;
                Axis1_keycode = KeyCode.Joystick3Button8;
                Axis2_keycode = KeyCode.Joystick3Button9;
                PS_L1_keycode = KeyCode.Joystick3Button4;
                PS_R1_keycode = KeyCode.Joystick3Button5;
                Start_keycode = KeyCode.Joystick3Button7;
                Select_keycode = KeyCode.Joystick3Button6;
                break;

            case RaltazoInput.JoystickID._4:
                PS_Cross_keycode = KeyCode.Joystick4Button0;
                PS_Circle_keycode = KeyCode.Joystick4Button1;
                PS_Square_keycode = KeyCode.Joystick4Button2;
                PS_Triangle_keycode = KeyCode.Joystick4Button3;
                Axis1_keycode = KeyCode.Joystick4Button8;
                Axis2_keycode = KeyCode.Joystick4Button9;
                PS_L1_keycode = KeyCode.Joystick4Button4;
                PS_R1_keycode = KeyCode.Joystick4Button5;
                Start_keycode = KeyCode.Joystick4Button7;
                Select_keycode = KeyCode.Joystick4Button6;
                break;
        }
    }

	private void Awake() {
        InitializeJoystickKeycodes();

		if(transform.parent != null) {
			parentInput = transform.parent.GetComponent<RaltazoInput>();
		}
		
		// Without a parent RaltazoInput, LateUpdate returns at once every frame, so this component
		// writes nothing.
		if(parentInput == null) {
			Debug.LogError("ParentNotFound...");
			return;
		}
	}

    void LateUpdate()
    {
        // Intercept input
        if (parentInput == null || parentInput.OnBossPresentation) {
            // While the boss presentation is showing, nothing is written, so the parent keeps the
            // button and axis values it was last given.
            return;
        }

        parentInput.SetJoystickActive(IsActive);

        // The keyboard-or-gamepad choice is read again each frame, so changing the saved setting
        // takes effect on the next frame.
        SaveGameVita dataFile = SaveGameVita.Instance;
        bool pcUseKeyboard = dataFile.saveDataVita.data.pcUseKeyboard;

        if (parentInput.IsActive) {
            if (pcUseKeyboard) {
                // Escape drives Start only while playing and drives Circle only when not playing,
                // so one key press never sets both buttons.
                parentInput.SetButtonState(RaltazoInput.Button.Start, GameCycle.playing && Input.GetKey(KeyCode.Escape));

                parentInput.SetButtonState(RaltazoInput.Button.PS_Cross, GameCycle.playing && Input.GetMouseButton(0));
                parentInput.SetButtonState(RaltazoInput.Button.PS_Circle, (GameCycle.playing && Input.GetKey(KeyCode.F)) || (!GameCycle.playing && Input.GetKey(KeyCode.Escape)));
                parentInput.SetButtonState(RaltazoInput.Button.PS_Triangle, GameCycle.playing && Input.GetKey(KeyCode.D));
                parentInput.SetButtonState(RaltazoInput.Button.PS_Square, GameCycle.playing && Input.GetKey(KeyCode.S));

                // Number keys drive the arrows whether or not the game is playing: 1 is left, 2 is
                // up, 3 is right and 4 is down.
                parentInput.SetButtonState(RaltazoInput.Button.LeftArrow, Input.GetKey(KeyCode.Alpha1));
                parentInput.SetButtonState(RaltazoInput.Button.RightArrow, Input.GetKey(KeyCode.Alpha3));
                parentInput.SetButtonState(RaltazoInput.Button.UpArrow, Input.GetKey(KeyCode.Alpha2));
                parentInput.SetButtonState(RaltazoInput.Button.DownArrow, Input.GetKey(KeyCode.Alpha4));

                // Space and G set only the trigger button states; the trigger axes are not written
                // on the keyboard path.
                parentInput.SetButtonState(RaltazoInput.Button.PS_R2, GameCycle.playing && Input.GetKey(KeyCode.Space));
                parentInput.SetButtonState(RaltazoInput.Button.PS_L2, GameCycle.playing && Input.GetKey(KeyCode.G));
            } else {

                parentInput.SetButtonState(RaltazoInput.Button.Start, Input.GetKey(Start_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.Select, Input.GetKey(Select_keycode));

                parentInput.SetButtonState(RaltazoInput.Button.PS_Cross, Input.GetKey(PS_Cross_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.PS_Circle, Input.GetKey(PS_Circle_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.PS_Triangle, Input.GetKey(PS_Triangle_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.PS_Square, Input.GetKey(PS_Square_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.PS_L1, Input.GetKey(PS_L1_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.PS_R1, Input.GetKey(PS_R1_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.Axis1, Input.GetKey(Axis1_keycode));
                parentInput.SetButtonState(RaltazoInput.Button.Axis2, Input.GetKey(Axis2_keycode));

                // RT and LT are named Input Manager axes. Any value below 0.25 in magnitude is set
                // to zero, so 0.2 becomes 0 and 0.3 passes through unchanged.
                float ps_rt = Input.GetAxis("RT");
                float ps_lt = Input.GetAxis("LT");
                
                if(Mathf.Abs(ps_rt) < 0.25f) {
                    ps_rt = 0f;
                }
                if(Mathf.Abs(ps_lt) < 0.25f) {
                    ps_lt = 0f;
                }
                parentInput.SetAxisSingle(RaltazoInput.AxisSingle.PS_L2, ps_lt);
                parentInput.SetAxisSingle(RaltazoInput.AxisSingle.PS_R2, ps_rt);
                
                // The d-pad axes need a magnitude above 0.8 to count as arrow presses: x = -0.9
                // sets LeftArrow, while x = -0.5 sets no arrow.
                float x = Input.GetAxis("DirectionalX");
                float y = Input.GetAxis("DirectionalY");

                parentInput.SetButtonState(RaltazoInput.Button.LeftArrow, (x < -0.8f));
                parentInput.SetButtonState(RaltazoInput.Button.RightArrow, (x > 0.8f));
                parentInput.SetButtonState(RaltazoInput.Button.UpArrow, (y > 0.8f));
                parentInput.SetButtonState(RaltazoInput.Button.DownArrow, (y < -0.8f));

                // The trigger buttons follow the axis after the dead zone, so a value of 0.3
                // presses R2, while 0.2 was already cut to 0 and leaves it released.
                parentInput.SetButtonState(RaltazoInput.Button.PS_R2, ps_rt > 0.25f);
                parentInput.SetButtonState(RaltazoInput.Button.PS_L2, ps_lt > 0.25f);

                
                // Each stick component gets its own dead zone, so (0.2, 0.9) becomes (0, 0.9) and
                // stays a pure vertical push.
                Vector2 joystickInput1 = new Vector2(Input.GetAxis("HorizontalJoyX_A"), Input.GetAxis("VerticalJoyY_A"));
                Vector2 joystickInput2 = new Vector2(Input.GetAxis("HorizontalJoyX_B"), Input.GetAxis("VerticalJoyY_B"));
                if(Mathf.Abs(joystickInput1.x) < 0.25f) {
                    joystickInput1.x = 0f;
                }
                if(Mathf.Abs(joystickInput1.y) < 0.25f) {
                    joystickInput1.y = 0f;
                }

                if(Mathf.Abs(joystickInput2.x) < 0.25f) {
                    joystickInput2.x = 0f;
                }
                if(Mathf.Abs(joystickInput2.y) < 0.25f) {
                    joystickInput2.y = 0f;
                }

                parentInput.SetAxisStick(RaltazoInput.AxisStick.Axis1, joystickInput1);
                parentInput.SetAxisStick(RaltazoInput.AxisStick.Axis2, joystickInput2);

                // While playing, the method ends here, so the left-stick arrow buttons below are
                // only updated when the game is not playing.
                if (GameCycle.playing) {
                    return;
                }

                // Outside play, the left stick also sets digital direction buttons with the same
                // 0.25 cut: x = 0.5 sets RightArrowAxis1, and x = 0.1 had already been zeroed, so
                // it sets nothing.
                parentInput.SetButtonState(RaltazoInput.Button.RightArrowAxis1, joystickInput1.x > 0.25f);
                parentInput.SetButtonState(RaltazoInput.Button.LeftArrowAxis1, joystickInput1.x < -0.25f);
                parentInput.SetButtonState(RaltazoInput.Button.UpArrowAxis1, joystickInput1.y > 0.25f);
                parentInput.SetButtonState(RaltazoInput.Button.DownArrowAxis1, joystickInput1.y < -0.25f);
            }
        }
    }
}
