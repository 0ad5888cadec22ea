/*
 * Drives the robot boss's Animation component from RobotAI events, on top of BossAnimation. Awake
 * sets wrap modes and subscribes handlers that OnDestroy removes. Overheat and knockback run as
 * three-clip sequences (begin, ClampForever loop, end) stepped by string-named Invoke timers. The
 * shield, bomb, overheat and knockback handlers call CancelInvoke, so a new action clears the
 * previous sequence's pending steps. Hit reactions are limited by a cooldown timer advanced in
 * Update and are blocked while action clips play.
 */
using UnityEngine;
using System;

public class RobotAnimation : BossAnimation
{
	#region Public Properties
	public RobotAI ai;

	//Animations
	public AnimationClip shield;
	public AnimationClip bomb;
	public AnimationClip hit;
	public AnimationClip hold;

	public AnimationClip knockbackBegin;
	public AnimationClip knockbackLoop;
	public AnimationClip knockbackEnd;
	
	public AnimationClip overheatBegin;
	public AnimationClip overheatLoop;
	public AnimationClip overheatEnd;

	public Transform neckTransform;
	public GameObject deathParticlesObject;
	public GameObject crystalObject;

    public float hitTimeGap = 2f;
	#endregion
	
	#region Fields
	/// <summary>
	/// Seconds since the last accepted hit. It starts at 0, so no hit reaction plays during the
	/// first hitTimeGap seconds.
	/// </summary>
	private float lastHitTime;
	#endregion
	
	//--------------------------------------------------------------
	//	First Initializations
	//--------------------------------------------------------------
	#region Delegate Subscriptions
	protected override void Awake() 
	{
		base.Awake();

		animationComponent[shield.name].wrapMode = WrapMode.Once;
		animationComponent[bomb.name].wrapMode = WrapMode.Once;

		animationComponent[overheatBegin.name].wrapMode = WrapMode.Once;
		// The loop clips are ClampForever so they hold until the timed end step replaces them.
		animationComponent[overheatLoop.name].wrapMode = WrapMode.ClampForever;
		animationComponent[overheatEnd.name].wrapMode = WrapMode.Once;

		animationComponent[knockbackBegin.name].wrapMode = WrapMode.Once;
		animationComponent[knockbackLoop.name].wrapMode = WrapMode.ClampForever;
		animationComponent[knockbackEnd.name].wrapMode = WrapMode.Once;

		animationComponent[hit.name].wrapMode = WrapMode.Once;
		animationComponent[hold.name].wrapMode = WrapMode.Once;

		ai.OnWalk += OnWalk;
		ai.OnStartShield += OnStartShield;
		ai.OnStartBombAttack += OnStartBombAttack;
		ai.OnStartOverheat += OnStartOverheat;
		ai.OnKnockbackBegin += OnKnockbackBegin;
		ai.OnDamageTaken += OnDamageTaken;
	}
	#endregion

	//--------------------------------------------------------------
	//	Unity Functions
	//--------------------------------------------------------------
	#region Core Events
	protected override void Update() 
	{
		base.Update();
		lastHitTime += Time.deltaTime;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		ai.OnStartShield -= OnStartShield;
		ai.OnStartBombAttack -= OnStartBombAttack;
		ai.OnStartOverheat -= OnStartOverheat;
		ai.OnDamageTaken -= OnDamageTaken;
		ai.OnKnockbackBegin -= OnKnockbackBegin;
		ai.OnWalk -= OnWalk;
	}
	#endregion


	#region Game Events Functions
	public override void OnDeath(Damage damage)
	{	
		base.OnDeath(damage);

		// Stops any pending overheat or knockback steps from firing after death.
		CancelInvoke();
	}

	/// <summary>
	/// Left empty so the base knockback reaction does nothing here; knockback visuals come from
	/// OnKnockbackBegin instead.
	/// </summary>
	protected override void OnKnockBack() 
	{
		//Do nothing
	}
	#endregion
	
	#region Callbacks
	private void OnStartShield() 
	{
		CancelInvoke();

		animationComponent.CrossFade(shield.name);
	}
	
	private void OnStartBombAttack()
	{
		CancelInvoke();

		animationComponent.CrossFade(bomb.name);
	}
	
	void OnStartOverheat(float duration)
	{
		// The end clip is timed to finish exactly at duration. With a duration of 5, a 1.2 s begin
		// clip and a 0.8 s end clip, the loop starts at 1.0 s and the end clip at 4.2 s, finishing
		// by 5.0 s.
		float beginLength = animationComponent[overheatBegin.name].length-0.2f;
		float endMoment = duration - animationComponent[overheatEnd.name].length;
		
		CancelInvoke();
		
		animationComponent.CrossFade(overheatBegin.name);
		// These Invoke strings must match the method names below exactly.
		Invoke("OnOverheatLoop", beginLength);
		
		Invoke("OnOverheatEnd", endMoment);
	}	
	
	void OnOverheatLoop() 
	{
		animationComponent.CrossFade(overheatLoop.name);
	}	
	
	void OnOverheatEnd()
	{
		animationComponent.CrossFade(overheatEnd.name);
	}	

	void OnKnockbackBegin(float duration) 
	{
		// Unlike overheat, the end clip starts after the full duration. A 1.0 s begin clip, a
		// duration of 3 and a 0.5 s end clip give the loop at 0.8 s, the end at 3.8 s and
		// OnKnockbackFinished at 4.3 s.
		float kbBeginLength = animationComponent[knockbackBegin.name].length-0.2f;
		float kbEndMoment = kbBeginLength + duration;
		float kbLast = kbEndMoment + animationComponent[knockbackEnd.name].length;
		
		CancelInvoke();
		
		animationComponent.CrossFade(knockbackBegin.name);
		Invoke("OnKnockbackLoop", kbBeginLength);
		
		Invoke("OnKnokbackEnd", kbEndMoment);

		Invoke("OnKnockbackFinished", kbLast);
	}	
	
	void OnKnockbackLoop() 
	{
		// The stun particle spawned here is the one OnKnokbackEnd destroys, so the two steps must
		// stay paired.
		InstatiateStunParticle();
		animationComponent.CrossFade(knockbackLoop.name);
	}	
	
	void OnKnokbackEnd()
	{
		//Remove stun particles
		Destroy(stun.gameObject);

		animationComponent.CrossFade(knockbackEnd.name);
	}

	void OnKnockbackFinished() 
	{
		// Ends the knockback movement only after the end clip has had its full length to play.
		bossKnockbackMoveController.EndKockback();
	}

	private void OnDamageTaken(Damage dmg)
	{
		if(!CanPlayHit())
			return;
		
		CancelInvoke();
		
		if(dmg.type == Element.Air)
		    animationComponent.CrossFade(hold.name);
		else
		    animationComponent.CrossFade(hit.name);
		
		// hit and hold are Once, so the queued walk starts when either finishes.
		animationComponent.CrossFadeQueued(walk.name);
		
		lastHitTime = 0f;
	}
	#endregion
	
	//--------------------------------------------------------------
	//	Animation Events
	//--------------------------------------------------------------
	#region Animation Events
	protected virtual void CastShieldAnimation() 
	{
		ai.CastShield();
	}

	protected virtual void CastShieldFinished()
	{
		ai.LostTrack();
	}

	protected virtual void DeathAnimationFinished() 
	{
		// Both effects spawn at the neck and are parented to this transform's grandparent rather
		// than to the boss, which requires two parent levels above it.
		GameObject deathParticle = Spawner.Spawn(deathParticlesObject, neckTransform.position, Quaternion.identity);
		deathParticle.transform.parent = transform.parent.parent;


		GameObject crystal = Spawner.Spawn(crystalObject, neckTransform.position, Quaternion.identity);
		crystal.transform.parent = transform.parent.parent;

		ai.Destroy();
	}
	#endregion

	/// <summary>
	/// Blocks hit reactions during the cooldown and while shield, bomb or any overheat or knockback
	/// clip plays.
	/// </summary>
	protected bool CanPlayHit()
	{
		if(lastHitTime < hitTimeGap)
			return false;
		
		if(	animationComponent.IsPlaying(shield.name)	||
			animationComponent.IsPlaying(bomb.name) ||
			animationComponent.IsPlaying(knockbackBegin.name) ||
			animationComponent.IsPlaying(knockbackLoop.name)||
			animationComponent.IsPlaying(knockbackEnd.name)||
			animationComponent.IsPlaying(overheatBegin.name)||
			animationComponent.IsPlaying(overheatLoop.name)||
			animationComponent.IsPlaying(overheatEnd.name)
			)
		{
			return false;
		}
		
		return true;
    }

}
