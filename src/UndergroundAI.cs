/*
 * Extends the enemy AI with a burrowing cycle. CycleCompleted counts cycles near the castle, digs
 * while the count is low, and buries once the count passes jumpsBeforeBury. Burying switches every
 * behaviour off except the underground one, and OutOfBury returns the enemy to walking.
 */
using System;
using UnityEngine;

public class UndergroundAI : KrinkleAI
{
	public MonoBehaviour behaviourOnUnderground;
	public int jumpsBeforeBury = 3;
	public float distanceToCastleToStartCountCyclesToCreateWhole = 32;

	public event Action OnBury;
	public event Action OnRaise;
	public event Action OnDig;

	private Castle castle;
	private int cycle;
	
	protected override void Awake()
	{
		base.Awake();

		// Adding the underground behaviour to the list lets Bury and OutOfBury switch it off
		// together with the others.
		this.behaviours.Add(this.behaviourOnUnderground);

		this.castle = GameManager.Castle;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		this.cycle = 0;
	}

	public void CycleCompleted()
	{
		if (this.health.Dead)
			return;

		// Cycles count only once castle z minus enemy z is at most the threshold.
		float distanceBetveenCastle = this.castle.cachedTransform.position.z - this.motor.cachedTransform.position.z;
		if (distanceBetveenCastle > this.distanceToCastleToStartCountCyclesToCreateWhole)
			return;

		if (this.insideAttackArea || this.insideFoodArea)
			this.cycle = 0;
		else
			this.cycle++;

		if (this.cycle < this.jumpsBeforeBury)
		{
			SoundFXManager.Play("Digging");

			if (OnDig != null)
				OnDig();
		}

		// With jumpsBeforeBury at 3, calls one and two dig, call three neither digs nor buries,
		// and call four buries and resets the count to zero. A frozen enemy skips burial without a
		// reset, so it buries on its next unfrozen call.
		if (this.externalForces.Frozen || this.cycle <= this.jumpsBeforeBury)
			return;

		this.Bury();
		this.cycle = 0;
	}

	private void Bury()
	{
		// Is necessary behaviourOnKnocback be checked because some times BehaviourController's OnKnockBack .enable is true after this behaviours .enable false
		if (this.behaviourOnKnockBack.enabled)
			return;

		this.behaviours.ForEach(b =>
		{
			b.enabled = false;
		});
		this.behaviourOnUnderground.enabled = true;

		SoundFXManager.Play("Bury");
		
		if (OnBury != null) 
			OnBury();
	}
	
	public void OutOfBury()
	{
		this.cycle = 0;
		
		this.behaviours.ForEach(b =>
		{
		    b.enabled = false;
		});
		
		this.behaviourOnUnderground.enabled = false;
		this.behaviourOnWalk.enabled = true;
		
		if (OnRaise != null) 
			OnRaise();
	}
}
