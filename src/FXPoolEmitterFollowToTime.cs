using System.Linq; // for .Enumerable
using UnityEngine;

/// <summary>
/// Pooled variant with a timer; ResetInvoke restarts the countdown when the instance is reused.
/// </summary>
public class FXPoolEmitterFollowToTime : FXInstance {

	public GameObject target;
	public float timeToRemoveSec = 5;

	// Use this for initialization
	void Start () {
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in list){ ps.Play();  }

        Invoke("RemoveComponent", timeToRemoveSec);
        
    }

	// Update is called once per frame
	void Update () {
		if (target != null && target.gameObject.activeSelf){ // if there is no target teh particle is not follow target. Useful for follow path
			this.transform.position = target.transform.position;
			this.transform.rotation = target.transform.rotation;			
		}
	}

    public override void ResetInvoke()
    {
        // Cancels the pending removal so a reused instance gets a full timeToRemoveSec again.
        CancelInvoke();
        Invoke("RemoveComponent", timeToRemoveSec);
    }

    private void RemoveComponent(){
        Destroy(this);
        ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in list) { ps.Stop(); }
    }
}
