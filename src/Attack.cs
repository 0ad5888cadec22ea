/*
 * Applies damage to whatever enters this trigger. Objects with Health get damage, and objects with
 * WaterDamageChannelingCascade get waterdamage. When delay is zero or less the damage lands at
 * once; otherwise targets are batched and hit by one delayed call. Targets that enter while that
 * call is pending join the same batch. OnDestroy flushes a pending batch early. Damage is a
 * serializable value holding an element, an amount, an attack id and a firstDamage flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Attack : MonoBehaviour {
	public Damage damage;
	public Damage waterdamage;
	public Damage Dmg { set { damage = value; } }
	public Damage WaterPropagationDmg { set { waterdamage = value;} }
    
    public float delay;
	/// <summary>
	/// This is false until DelayedDamage runs, and it is reset whenever a new batch is scheduled.
	/// OnDestroy reads it to tell whether queued targets are still owed damage.
	/// </summary>
	private bool appliedDamage = false;
	
	private List<Health> targetHealths = new List<Health>();	
    private List<WaterDamageChannelingCascade> channelingTargets = new List<WaterDamageChannelingCascade>();
    
	void OnTriggerEnter(Collider target){
		Health targetHealth = target.transform.GetComponent<Health>();
		if(targetHealth) {
			if(delay > 0) {
				targetHealths.Add(targetHealth);
				// IsInvoking() with no arguments checks for any pending Invoke on this behaviour.
				// A second target inside the delay window is therefore only added to the list, and
				// no extra call is scheduled.
				if(!IsInvoking()) {
					appliedDamage = false;
					Invoke("DelayedDamage", delay);
				}
			} else {
				targetHealth.TakeDamage(damage, true);
			}
		}
        
        WaterDamageChannelingCascade targetWater = target.transform.GetComponent<WaterDamageChannelingCascade>();
        if(targetWater){
            if(delay > 0) {
                channelingTargets.Add(targetWater);
				if(!IsInvoking()) {
					appliedDamage = false;
					Invoke("DelayedDamage", delay);
				}
			} else {
				targetWater.TakeDamage(waterdamage, true);
			}
        }
	}
	void OnDestroy(){
		if(!appliedDamage){
			// The pending call is cancelled and the batch is applied right away, so targets queued
			// before destruction still take their damage exactly once.
			CancelInvoke ();
			DelayedDamage();
		}
	}
	private void DelayedDamage() {
	Debug.Log ("Attack Amount: " + damage.amount);
		appliedDamage = true;
		foreach(Health targetHealth in targetHealths) {
			targetHealth.TakeDamage(damage, true);
		}
		
        foreach(WaterDamageChannelingCascade targetWater in channelingTargets){
            targetWater.TakeDamage(waterdamage, true);
        }
		// Each batch is applied once; a later batch holds only the targets entering after it.
		targetHealths.Clear();
		channelingTargets.Clear();
	}
}

[System.Serializable]
public class Damage{
	public Element type;
	public float amount;
	public bool firstDamage;
    public int attackId { get; set; }
	/// <summary>
	/// Only this constructor sets attackId; the three-argument one leaves it at 0.
	/// </summary>
	public Damage(Element type, float amount, int attackId, bool firstDamage){
		this.type	= type;
		this.amount	= amount;
        this.attackId = attackId;
		this.firstDamage = firstDamage;
	}
	public Damage(Element type, float amount, bool firstDamage){
		this.type	= type;
		this.amount	= amount;
		this.firstDamage = firstDamage;
	}
}
