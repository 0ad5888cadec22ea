/*
 * Starts rain through Environment on each enable, using the parent KingAI's swamp water amount.
 */
using UnityEngine;

public class RainController : MonoBehaviour {
	KingAI ai;
	
	void Awake () 
	{
		ai = transform.parent.GetComponent<KingAI>();
	}
	
	void OnEnable () 
	{
		Environment.CastRain(ai.RainSwampWaterAmount);
	}
}
