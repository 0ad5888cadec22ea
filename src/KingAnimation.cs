/*
 * Drives the king boss's Animation component from events raised by its KingAI, on top of the
 * shared BossAnimation behaviour. Awake sets each clip's wrap mode and subscribes the handlers,
 * and OnDestroy removes the same handlers. Most handlers cross-fade one clip and record it as
 * activeAnimation. Timed phases such as knockback and stun cleanup are chained with string-named
 * Invoke calls, so a CancelInvoke in any handler drops every pending step. A hit timer advanced in
 * Update keeps hit reactions at least hitTimeGap seconds apart.
 */
using UnityEngine;
using System;

public class KingAnimation : BossAnimation 
{
	#region Public Properties
	public KingAI ai;

	//Animations
	public AnimationClip hit;
	public AnimationClip hold;
	public AnimationClip stunned;
	public AnimationClip rain;
	public AnimationClip wind;
	public AnimationClip quake;
	public AnimationClip injury;
	public AnimationClip invoke;
	public AnimationClip spitKrinkles;
	public AnimationClip knockbackLoop;

	//Visual Particles
	public ParticleSystem injuryParticle; 

	public GameObject fallingCrown;
	public GameObject headCrown;

	/// <summary>
	/// Minimum number of seconds between two accepted hit reactions, compared against lastHitTime
	/// in CanPlayHit.
	/// </summary>
	public float hitTimeGap = 2f;
	#endregion
	
	#region Fields
	/// <summary>
	/// Seconds since the last accepted hit, not a timestamp: Update adds deltaTime and
	/// OnDamageTaken resets it to 0. It starts at 0, so hits are also ignored for the first
	/// hitTimeGap seconds.
	/// </summary>
	private float lastHitTime;
	private float invokeIdleChance;
	#endregion

	//--------------------------------------------------------------
	//	First Initializations
	//--------------------------------------------------------------
	#region Delegate Subscriptions
	protected override void Awake()
	{
		base.Awake();

		animationComponent = GetComponent<Animation>();
		
		//Animation CLIP WRAP MODE INITIALIZATION
		animationComponent.wrapMode = WrapMode.ClampForever;
		
		// Once clips stop after a single play, while the ClampForever ones (injury, stunned,
		// knockbackLoop) hold their last frame and keep IsPlaying true, which keeps CanPlayHit
		// returning false.
		animationComponent[hit.name].wrapMode = WrapMode.Once;
		animationComponent[hold.name].wrapMode = WrapMode.Once;
		animationComponent[rain.name].wrapMode = WrapMode.Once;
		animationComponent[wind.name].wrapMode = WrapMode.Once;
		animationComponent[quake.name].wrapMode = WrapMode.Once;
		animationComponent[injury.name].wrapMode = WrapMode.ClampForever;
		animationComponent[invoke.name].wrapMode = WrapMode.Once;
		animationComponent[stunned.name].wrapMode = WrapMode.ClampForever;

		animationComponent[spitKrinkles.name].wrapMode = WrapMode.Once;
		animationComponent[knockbackLoop.name].wrapMode = WrapMode.ClampForever;

		ai.OnWalk += OnWalk;
		ai.OnStun += OnStun;
		ai.OnUnbalance += OnUnbalance;
		ai.OnWindAttack += OnWindAttack;
		ai.OnRainAttack += OnRainAttack;
		ai.OnQuakeAttack += OnQuakeAttack;
		ai.OnDamageTaken += OnDamageTaken;
		ai.OnKnockbackBegin += OnKnockbackBegin;

		ai.OnSpitKrinklesAttack += OnSpitKrinklesAttack;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Removes exactly the handlers added in Awake so the AI stops calling into this destroyed
		// component.
		ai.OnWalk -= OnWalk;
		ai.OnStun -= OnStun;
		ai.OnUnbalance -= OnUnbalance;
		ai.OnWindAttack -= OnWindAttack;
		ai.OnRainAttack -= OnRainAttack;
		ai.OnQuakeAttack -= OnQuakeAttack;
		ai.OnDamageTaken -= OnDamageTaken;
		ai.OnKnockbackBegin -= OnKnockbackBegin;

		ai.OnSpitKrinklesAttack -= OnSpitKrinklesAttack;
		
		CancelInvoke("DestroyStunParticle"); // added to prevent errors after stopping game

		DestroyStunParticle();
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
	#endregion
	
	//--------------------------------------------------------------
	//	Game Events Functions
	//--------------------------------------------------------------
	#region Game Events Functions
	public override void OnDeath(Damage damage)
	{
		// ACTIVATE CROWN
		base.OnDeath(damage);

		fallingCrown.SetActive(true);
		headCrown.SetActive(false);

		relativeStunPosition = new Vector3(0f, 3f, 0f);
		InstatiateStunParticle();

		// Clears pending timers such as a DestroyStunParticle scheduled by OnStun, which would
		// otherwise remove the particle just spawned for the death.
		CancelInvoke();

		ai.KillAllMinions();
	}

	public override void OnWalk()
	{
		DisableInjury();
		base.OnWalk();
	}

	/// <summary>
	/// Called on walk, stun, knockback loop and attack finish, so the injury particles started in
	/// OnUnbalance stop once the boss leaves the injured pose.
	/// </summary>
	private void DisableInjury()
	{
		if(injuryParticle.enableEmission)
		{
			injuryParticle.enableEmission = false;
		}
	}

	#endregion

	#region Knockback Functions
	void OnKnockbackBegin(float duration) 
	{
		relativeStunPosition = new Vector3(0f, 2f, -2f);

		// Starts the loop 0.2 s before the knockBack clip ends so the cross-fade overlaps it. With
		// a 1.2 s clip and a duration of 3, the loop begins at 1.0 s and OnKnokbackEnd runs at 4.0
		// s.
		float kbBeginLength = animationComponent[knockBack.name].length-0.2f;
		float kbEndMoment = kbBeginLength + duration;
		
		// Drops pending steps of an earlier knockback or stun so only this sequence's timers fire.
		CancelInvoke();
		
		animationComponent.CrossFade(knockBack.name, 0.15f);
		// Invoke takes method names as strings, so renaming OnKnockbackLoop or OnKnokbackEnd
		// silently stops these calls.
		Invoke("OnKnockbackLoop", kbBeginLength);
		
		Invoke("OnKnokbackEnd", kbEndMoment);
	}	
	
	void OnKnockbackLoop() 
	{
		DisableInjury();
		animationComponent.CrossFade(knockbackLoop.name, 0.15f);
		activeAnimation = animationComponent[knockbackLoop.name];

		AchievementManager.EarnAchievement("tornado_against_tornado_king");
	}
	
	void OnKnokbackEnd()
	{
		DestroyStunParticle();
		
		ai.FinishBossKnockback();
	}	
	#endregion
	
	//--------------------------------------------------------------
	//	Callbacks
	//--------------------------------------------------------------
	#region Callbacks
	private void OnStun() 
	{
		DisableInjury();
		// Removes the stun particle after the AI's spell stun duration. The stunned clip itself is
		// ClampForever and stays until another handler cross-fades away from it.
		Invoke("DestroyStunParticle", ai.CurrentParameters.spellStunDuration);
		relativeStunPosition = new Vector3(0f, 3f, 0f);

		InstatiateStunParticle();
		
		animationComponent.CrossFade(stunned.name, 0.15f);
		activeAnimation = animationComponent[stunned.name];
	}
	
	private void DestroyStunParticle() 
	{
		if (stun != null) 
		{
			Spawner.Destroy(stun);
		}
	}
	
	private void OnUnbalance() 
	{
		animationComponent.CrossFade(injury.name, 0.15f);
		activeAnimation = animationComponent[injury.name];

		injuryParticle.enableEmission = true;
	}
	
	private void OnQuakeAttack() 
	{
		animationComponent.CrossFade(quake.name, 0.15f);
		activeAnimation = animationComponent[quake.name];
	}
	
	private void OnRainAttack() 
	{
		animationComponent.CrossFade(rain.name, 0.15f);
		activeAnimation = animationComponent[rain.name];
	}
	
	private void OnWindAttack() 
	{
		animationComponent.CrossFade(wind.name, 0.15f);
		activeAnimation = animationComponent[wind.name];
	}
	
	//New Krinkles Attack
	private void OnSpitKrinklesAttack() 
	{
		animationComponent.CrossFade(spitKrinkles.name, 0.15f);
		activeAnimation = animationComponent[spitKrinkles.name];
	}

	private void InstantiateShockWave() 
	{
		Vector3 pos = new Vector3(0, 0.2f, 0);
		// Spawns the earthquake effect 0.2 units above the boss, using the boss's local rotation.
		Instantiate(GetParticle("FX_King_earthquake"), transform.position + pos, transform.localRotation);
	}
	
	void OnAttackFinished()
	{
		DisableInjury();

		invokeIdleChance = ai.InvokeIdleChance;
		// The float overload of Random.Range rolls from 0 to 100. With InvokeIdleChance 30, the
		// invoke clip plays when the roll is 30 or less, about 30% of the time; otherwise the AI
		// is told it lost track.
		float randVal = UnityEngine.Random.Range(0f, 100f);
		
		if(invokeIdleChance >= randVal){
			animationComponent.CrossFade(invoke.name, 0.15f);
			activeAnimation = animationComponent[invoke.name];
		}
		else{
			ToWalkAnimation();
		}
	}
	
	private void ToWalkAnimation()
	{
		ai.LostTrack();
	}

	private void OnDamageTaken(Damage dmg)
	{
		// Ignored during the hit cooldown or while any action, stun or knockback clip plays; see
		// CanPlayHit.
		if(!CanPlayHit())
			return;

		CancelInvoke();

		// Air damage plays the hold clip instead of hit. Both are Once, so the queued walk follows
		// when either ends.
		if(dmg.type == Element.Air)
			animationComponent.CrossFade(hold.name);
		else
			animationComponent.CrossFade(hit.name);
		
		animationComponent.CrossFadeQueued(walk.name);

		// Restarts the cooldown, so the next hit reaction needs another hitTimeGap seconds.
		lastHitTime = 0;
	}
	#endregion

	/// <summary>
	/// Returns false while lastHitTime is under hitTimeGap or any listed clip is playing. The hit
	/// clip itself is not listed, so only the timer keeps a new hit from cutting into one in
	/// progress.
	/// </summary>
	protected bool CanPlayHit()
	{
		if(lastHitTime < hitTimeGap)
			return false;

		if(	animationComponent.IsPlaying(stunned.name)	||
			animationComponent.IsPlaying(knockBack.name) ||
			animationComponent.IsPlaying(knockbackLoop.name) ||
			animationComponent.IsPlaying(injury.name)	||
			animationComponent.IsPlaying(invoke.name)	||
			animationComponent.IsPlaying(hold.name) 	||
			animationComponent.IsPlaying(quake.name)	||
			animationComponent.IsPlaying(rain.name) 	||
			animationComponent.IsPlaying(wind.name)	||
			animationComponent.IsPlaying(spitKrinkles.name))
		{
			return false;
		}

		return true;
	}

	#region Animation Events
	protected virtual void DeathAnimationFinished()
	{
		ai.Destroy();
	}
	#endregion
}
