using UnityEngine;

/// <summary>
/// Always reports inactive; Awake only binds to the parent's RaltazoInput.
/// </summary>
public class RaltazoMouseController : MonoBehaviour {
	
	private RaltazoInput parentInput;
	
	private Vector3 v3;
	
	public bool IsActive {
		get {
			return false;
		}
	}
	
	private void Awake() {
		if(transform.parent != null) {
			parentInput = transform.parent.GetComponent<RaltazoInput>();
		}
		
		if(parentInput == null) {
			Debug.LogError("ParentNotFound...");
			return;
		}
	}
}
