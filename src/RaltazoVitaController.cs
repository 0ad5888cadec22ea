/*
 * Each physics step marks the parent RaltazoInput's joystick as active. While the parent is
 * active, it writes WASD as a digital Axis2 stick, or, when none of those keys is held, writes the
 * analog A stick as Axis1.
 */
using UnityEngine;

public class RaltazoVitaController : MonoBehaviour {

	private RaltazoInput parentInput;

	public bool IsActive
	{
		get
		{
			return true;
		}
	}

	private void Awake()
	{
		if(transform.parent != null)
		{
			parentInput = transform.parent.GetComponent<RaltazoInput>();
		}
		
		if(parentInput == null)
		{
			Debug.LogError("ParentNotFound...");
			return;
		}
	}

	private void FixedUpdate()
	{
		// Intercept input
		if(parentInput == null)
		{
            Debug.Log("Input null");
			return;
		}
		parentInput.SetJoystickActive(IsActive);
		
		if(parentInput.IsActive)
		{
			// Held keys are read every step, so a key kept down gives steady motion.
			float axis2_x = Input.GetKey(KeyCode.D) ? 1 : (Input.GetKey(KeyCode.A) ? -1 : 0);
			// W takes precedence over S, just as D does over A, so holding both W and S gives y =
			// 1.
			float axis2_y = Input.GetKey(KeyCode.W) ? 1 : (Input.GetKey(KeyCode.S) ? -1 : 0);
			if(axis2_x != 0 || axis2_y != 0)
			{
				parentInput.SetAxisStick(RaltazoInput.AxisStick.Axis2, new Vector2(axis2_x, axis2_y));
			}
			else
			{
				parentInput.SetAxisStick(RaltazoInput.AxisStick.Axis1, new Vector2(Input.GetAxis("HorizontalJoyX_A"), Input.GetAxis("VerticalJoyY_A")));
			}
		}
	}
}
