/*
 * Keeps the king boss unbalanced for unbalancedDuration seconds from its current parameters, then
 * tells the AI it lost track. Disabling clears IsUnbalance and cancels the pending call.
 */
using UnityEngine;

public class UnbalanceController : MonoBehaviour {
	KingAI ai;
	
	void Awake () {
		ai = transform.parent.GetComponent<KingAI>();
	}
	
	void OnEnable () {
		ai.LastStingTime = 0f;
		Invoke("UnbalanceTimeUp", ai.CurrentParameters.unbalancedDuration );
	}
	
	void UnbalanceTimeUp() {
		ai.LostTrack();
	}

	void OnDisable ()
	{
		ai.IsUnbalance = false;
		CancelInvoke();
	}
}
