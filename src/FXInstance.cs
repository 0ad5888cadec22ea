/*
 * Base for effect components; ResetInvoke does nothing unless overridden.
 */
using UnityEngine;

public class FXInstance : MonoBehaviour {
	public virtual void ResetInvoke(){}
}
