using System.Linq; // for .Enumerable
using UnityEngine;

/// <summary>
/// Plays all child systems and destroys the object once none is playing or holds particles.
/// </summary>
public class FXEmitterToEmissionEnd : FXInstance {

	// Use this for initialization
	void Start () {
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in list){ ps.Play();  }
	}
	// Update is called once per frame
	void Update () {
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in list){ if (ps.isPlaying || ps.particleCount > 0){ return; } }

		Spawner.Destroy(gameObject);
	}
}
