/*
 * Deactivates its GameObject each time it is enabled unless EnableOnPS4 is set.
 */
using UnityEngine;

public class UIButtonEnabler : MonoBehaviour {
	
	public bool EnableOnVita;
	public bool EnableOnPS3;
	public bool EnableOnPS4;
	public bool EnableOnPC;
	
	void OnEnable() {
		if (!EnableOnPS4) {
			gameObject.SetActive(false);
		}
	}
	
}
