/*
 * Destroys its GameObject through Spawner timeToRemoveSec seconds after Start; ResetInvoke cancels
 * the pending timer and starts a full new countdown.
 */
using System.Linq; // for .Enumerable
using UnityEngine;
using Debug = UnityEngine.Debug; // for ebug/profiler

public class FXToTime : FXInstance {

	public float timeToRemoveSec = 5;

	// Use this for initialization
	void Start () {
		Invoke("DestroyFX", timeToRemoveSec);
	}

    public override void ResetInvoke()
    {
        CancelInvoke();
        Invoke("DestroyFX", timeToRemoveSec);
    }

    private void DestroyFX () {
		Spawner.Destroy(gameObject);	
	}
}
