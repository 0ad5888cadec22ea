using System.Linq; // for .Enumerable
using UnityEngine;
using Debug = UnityEngine.Debug; // for ebug/profiler

/// <summary>
/// Pooled variant: when the target is gone it removes only this component and stops the particles,
/// leaving the object itself for the pool.
/// </summary>
public class FXPoolEmitterFollowToDeath : FXInstance {

	public GameObject target;

	// Use this for initialization
	void Start () { 
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in list) { ps.Play(); }
	}
	// Update is called once per frame
	void Update () {
		if (target != null && target.gameObject.activeSelf){ // if there is no target teh particle is not follow target. Useful for follow path
			transform.position = target.transform.position;
			transform.rotation = target.transform.rotation;			
		}else{
            RemoveComponent();    
		}		
	}

	private void RemoveComponent(){
        // Destroy
        Destroy(this);
        ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in list) { ps.Stop(); }
    }
}
