/*
 * Turns PSMove pointer samples into a pointer pose that is recentred, scaled and stripped of roll,
 * and passes it on through OnPointerUpdate. The latest position is kept, so pressing Start makes
 * it the new origin. Square and Cross double or halve the divisor.
 */
using UnityEngine;

public class RaltazoPSMoveTracker : MonoBehaviour
{
	public RaltazoInput RaltazoInput;
	
	Vector3 position;
	Quaternion rotation;

	Vector3 calibratedPosition;
	public Vector3 trackScale = new Vector3(10f,10f,10f);

	public event System.Action<RaltazoInput.PSMoveStructure> OnPointerUpdate;

	void Awake ()
	{
		// RaltazoInput must be assigned in the inspector before Awake runs.
		RaltazoInput.OnButtonPress += OnButtonPress;
		RaltazoInput.OnPSMovePointerUpdate += OnPSMovePointerUpdate;
	}

	void  OnDestroy ()
	{
		RaltazoInput.OnButtonPress -= OnButtonPress;
		RaltazoInput.OnPSMovePointerUpdate -= OnPSMovePointerUpdate;
	}

	void OnPSMovePointerUpdate (RaltazoInput.PSMoveStructure move)
	{
		position = move.Position;
		rotation = move.Rotation;

		if (OnPointerUpdate != null) {
			var changedVector = new RaltazoInput.PSMoveStructure (); //empty
			// With trackScale 10, a move of 5 units from the calibrated point gives 0.5.
			changedVector.Position = position - calibratedPosition;
			changedVector.Position.x /= trackScale.x;
			changedVector.Position.y /= trackScale.y;
			changedVector.Position.z /= trackScale.z;
			var eulerAngles = rotation.eulerAngles;
			// Only pitch and yaw are kept, both negated, and roll is dropped.
			changedVector.Rotation = Quaternion.Euler (-eulerAngles.x, -eulerAngles.y, 0f);
				
			OnPointerUpdate (changedVector);
		}
	}

	void OnButtonPress (RaltazoInput.Button btn)
	{
		if (btn == RaltazoInput.Button.Start)
		{
			calibratedPosition = position;
		}
		if (btn == RaltazoInput.Button.PS_Square)
		{
			// Doubling the divisor halves the output for the same hand movement.
			trackScale*= 2f;
		}
		if (btn == RaltazoInput.Button.PS_Cross)
		{
			trackScale *= 0.5f;
		}
	}
}
