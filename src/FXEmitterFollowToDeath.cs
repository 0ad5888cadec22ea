using System.Linq; // for .Enumerable
using UnityEngine;

/// <summary>
/// Follows the target while it is active, then stops emission and destroys itself once every
/// particle has died.
/// </summary>
public class FXEmitterFollowToDeath : FXInstance {

	public GameObject target;
	private bool stopped = false;

	// Use this for initialization
	void Start () { 
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in list){ ps.Play();  }
	}
	// Update is called once per frame
	void Update () {
		if (target != null && target.gameObject.activeSelf){ // if there is no target teh particle is not follow target. Useful for follow path
			this.transform.position = target.transform.position;
			this.transform.rotation = target.transform.rotation;			
		}else if (!stopped){
			ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in list){ ps.Stop();  }		
			stopped = true;
		}else{
			ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
			// Any system still playing or holding live particles keeps the object alive for
			// another frame.
			foreach (ParticleSystem ps in list){ if (ps.isPlaying || ps.particleCount > 0){ return; } }
			Spawner.Destroy(gameObject);
		}		
	}
}
