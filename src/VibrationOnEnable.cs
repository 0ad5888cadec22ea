/*
 * Asks the RaltazoPSMoveGestures instance for the configured vibration each time this component is
 * enabled.
 */
using UnityEngine;

public class VibrationOnEnable : MonoBehaviour {

	public RaltazoPSMoveGestures.Vibration vibration;
	public int times = 1;
	void OnEnable () {
		RaltazoPSMoveGestures.Instance.SetVibration (vibration, times);
	}
}
