/*
 * Calls Stop(time) on the ExternalForces of any object entering this trigger; objects without that
 * component are ignored.
 */
using UnityEngine;

public class Stop : MonoBehaviour {
	
	public float time;	// in seconds
	
	void OnTriggerEnter(Collider target){
		ExternalForces forces = target.transform.GetComponent<ExternalForces>();
		if(!forces) return;
		
		forces.Stop(time);
	}
}
