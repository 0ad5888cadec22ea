/*
 * Ends a robot's overheat by calling RobotAI.FinishOverheat duration seconds after enable;
 * disabling before then cancels the call.
 */
using UnityEngine;

public class RobotOverheatController : MonoBehaviour {
	public float duration;
	RobotAI ai;

	void Awake()
	{
		ai = transform.parent.GetComponentInChildren<RobotAI>();
	}
	
	void OnEnable() 
	{
		Invoke("FinishOverheat", duration);
	}
	void OnDisable() 
	{
		CancelInvoke();
	}

	void FinishOverheat() { ai.FinishOverheat(); }
}
