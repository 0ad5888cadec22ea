using UnityEngine;

/// <summary>
/// Looks up the RaltazoInput on its own GameObject, not on the parent as the other input components do.
/// </summary>
public class RaltazoInputDebugger : MonoBehaviour {
	
	private RaltazoInput input;

	private void Awake() {
		input = GetComponent<RaltazoInput>();
	}
}
