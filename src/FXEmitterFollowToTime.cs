using System;
using System.Linq; // for .Enumerable
using UnityEngine;

/// <summary>
/// Follows the target with an offset, stops emission after timeToRemoveSec and is destroyed once no
/// particle system is alive.
/// </summary>
public class FXEmitterFollowToTime : FXInstance {

	public GameObject target;
    public Vector3 offset;
	public float timeToRemoveSec = 5;

    public event Action OnDestroy;

	// Use this for initialization
	void Start () {
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in list){ 
            ps.Play();
        }
        // Emission stops on a timer, but destruction waits in Update until the particles fade out.
        Invoke("StopEmission", timeToRemoveSec);
	}
	// Update is called once per frame
	void Update () {
		if (target != null && target.gameObject.activeSelf){ // if there is no target teh particle is not follow target. Useful for follow path
			this.transform.position = target.transform.position + offset;
			this.transform.rotation = target.transform.rotation;			
		}

		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
		// This check runs every frame, even while following, so a system that never plays would be
		// destroyed at once.
		foreach (ParticleSystem ps in list){ if (ps.isPlaying || ps.particleCount > 0 || ps.IsAlive() ){ return; } }
        
        // Listeners are told before the object is handed to Spawner.Destroy.
        if (OnDestroy != null) OnDestroy();
        Spawner.Destroy(gameObject);
	}

    void StopEmission()
    {
        ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in list)
        {   
            // Emission is switched off as well as stopped so a later Play or loop cannot refill
            // the system.
            ps.enableEmission = false;
            ps.Stop();
        }
    }
   
}
