using UnityEngine;

public class RaltazoPS3Controller : MonoBehaviour {
	
	private RaltazoInput parentInput;
	
	public RaltazoInput.JoystickID Joystick;
	
	public bool IsActive {
		get {
			return false;
		}
	}
	
	/// <summary>
	/// Requires an RaltazoInput on the parent transform; without one it logs an error and Update does
	/// nothing.
	/// </summary>
	private void Awake() {
		if(transform.parent != null) {
			parentInput = transform.parent.GetComponent<RaltazoInput>();
		}
		
		if(parentInput == null) {
			Debug.LogError("ParentNotFound...");
			return;
		}
	}
	
	private void Update() {
		if(parentInput == null) {
			return;
		}
		
		// Reports inactive to the parent every frame, since IsActive is hard-wired to false.
		parentInput.SetJoystickActive(IsActive);
		
		if(parentInput.IsActive) {
		}
		
		
	}
}
