/*
 * Whenever this behaviour is enabled, it turns off every collider on its object and counts
 * duration down each frame. It then disables itself, and OnDisable turns every collider back on.
 */
using UnityEngine;
using System.Linq;

public class TimedColliderEnabled : MonoBehaviour {
	private float timer;
	public float duration = 0.1f;
	
	void OnEnable () {
		GetComponents<Collider>().ToList().ForEach(m => m.enabled = false);
		timer = duration;
	}
	
	void OnDisable () {
		GetComponents<Collider>().ToList().ForEach(m => m.enabled = true);
	}
	
	void Update () {
		timer -= Time.deltaTime;
		// The comparison is strict, so with a duration of 0.1 the colliders stay off until the
		// summed frame times exceed 0.1 seconds.
		if(timer < 0) enabled = false;
	}
}
