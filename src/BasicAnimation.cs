/*
 * Maps a walking enemy's AI, Health and ExternalForces events onto clips of its legacy Animation
 * component. Walk, attack and jump requests cross-fade and record the active state, and Update
 * scales that state: zero while frozen, the motor's movement magnitude for walk, one otherwise.
 * Damage of an element that has an elemental walk clip plays that clip and schedules
 * ForceLostTrack. Every other state change cancels that pending call with CancelInvoke. Death
 * picks an elemental, backward or forward clip, and the two finish methods forward to the AI's
 * Hide and LostTrack.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BasicAnimation : MonoBehaviour
{
	[Serializable]
	public class ElementalAnimation
	{
		public Element element;
		public AnimationClip animation;
	}
	
    public MovementMotor motor;
    public Health health;
    public ExternalForces externalForces;
    public KrinkleAI ai;

    public AnimationClip walk;
    public List<ElementalAnimation> elementalWalks;
    public AnimationClip knockBack;
    public AnimationClip jump;
    public AnimationClip airborne;
    public List<AnimationClip> attacks;
    public List<AnimationClip> backwardDeaths;
    public List<AnimationClip> forwardDeaths;
    public List<ElementalAnimation> elementalDeaths;

    protected string lastAnimation;
    protected Animation animationComponent;
    protected AnimationState activeAnimation;
	
	protected Dictionary<Element, AnimationClip> deathDictionary;
	protected Dictionary<Element, AnimationClip> walkDictionary;

    protected virtual void Awake()
	{
        animationComponent = GetComponent<Animation>();
        animationComponent.wrapMode = WrapMode.Loop;

        animationComponent[this.knockBack.name].wrapMode = WrapMode.Once;

        foreach (var forwardDeath in forwardDeaths)
			animationComponent[forwardDeath.name].wrapMode = WrapMode.Once;

        foreach (var backwardDeath in backwardDeaths)
			animationComponent[backwardDeath.name].wrapMode = WrapMode.Once;

        foreach (var elementalDeath in elementalDeaths)
			animationComponent[elementalDeath.animation.name].wrapMode = WrapMode.Once;

        // ToDictionary throws if two entries share an element, so each element may appear only
        // once in elementalDeaths and once in elementalWalks.
        deathDictionary = elementalDeaths.ToDictionary(ea => ea.element, ea => ea.animation);
        walkDictionary = elementalWalks.ToDictionary(ea => ea.element, ea => ea.animation);
		
        health.OnDeath += OnDeath;
		health.OnDamage += OnDamage;

        externalForces.OnKnockBack += OnKnockBack;

        ai.OnWalk += OnWalk;
        ai.OnAttack += OnAttack;
        ai.OnJump += OnJump;
    }

    protected virtual void OnEnable()
    {
        this.OnAirBorne();
    }

    protected virtual void Update()
	{
        // activeAnimation stays null until a walk, attack, jump or forced clip starts; damage,
        // death, knockback and airborne clips do not change it.
        if (!activeAnimation)
            return;

        float animationSpeed = externalForces.Frozen ? 0 : activeAnimation.name == walk.name ? motor.MovementMagnitude() : 1;

        // Set the walk speed of the active animation
        activeAnimation.speed = animationSpeed;
    }
	
	protected virtual void OnDestroy()
	{
        health.OnDeath -= OnDeath;
		health.OnDamage -= OnDamage;

        externalForces.OnKnockBack -= OnKnockBack;

        ai.OnWalk -= OnWalk;
        ai.OnAttack -= OnAttack;
        ai.OnJump -= OnJump;
    }

    protected virtual void OnDamage(Damage damage)
	{
        // Elemental reactions are skipped while the knockback clip still has blend weight, and for
        // elements with no entry in walkDictionary.
        if (this.animationComponent[this.knockBack.name].weight > 0 || !this.walkDictionary.ContainsKey(damage.type))
			return;

        string animation = this.walkDictionary[damage.type].name;

        // Clearing pending invokes first means repeated hits restart the timer. ForceLostTrack
        // then runs 1.05 seconds after the latest Energy hit, or 2 seconds after the latest hit of
        // any other element.
        this.CancelInvoke();

		if(damage.type == Element.Energy)
			this.Invoke("ForceLostTrack", 1.05f);
		else
			this.Invoke("ForceLostTrack", 2f);
		
		// Playing only when the clip has no weight keeps a repeated hit of the same element from
		// restarting the clip.
		if (animationComponent[animation].weight <= 0)
			animationComponent.Play(animation);
    }
	
	protected virtual void OnDeath(Damage damage)
	{
        this.CancelInvoke();

		string animation;
		
		if (this.deathDictionary.ContainsKey(damage.type))
		{
			animation = this.deathDictionary[damage.type].name;
		}
		else
		{
            // Without an elemental death, an enemy that is being knocked back falls backward;
            // otherwise a forward death is chosen.
            List<AnimationClip> animations = this.externalForces.KnockedBack ? this.backwardDeaths : this.forwardDeaths;
            animation = Pick(animations);
        }

        this.animationComponent.Play(animation);
    }
	
	protected void OnAirBorne()
	{
        this.CancelInvoke();

        this.animationComponent.CrossFade(this.airborne.name);
    }

    protected void OnKnockBack()
	{
        this.CancelInvoke();

        // CancelInvoke runs before the tornado check, so a pending ForceLostTrack is dropped even
        // when no knockback clip plays.
        if (this.ai.OnTornado)
            return;

        // Do not CrossFade on knockback of dying because the death animation happens at almost the same time
        animationComponent.Play(this.knockBack.name);
    }

    protected void OnWalk()
	{
        this.CancelInvoke();

        string animation = this.walk.name;
        this.animationComponent.CrossFade(animation);
        this.activeAnimation = this.animationComponent[animation];

        // Starting the looping walk at a random normalized time keeps enemies that start walking
        // together out of step.
        this.activeAnimation.normalizedTime = UnityEngine.Random.value;
    }

    protected void OnAttack()
	{
        this.CancelInvoke();

        string animation = Pick(this.attacks);
        this.animationComponent.CrossFade(animation);
        this.activeAnimation = this.animationComponent[animation];
    }

    protected void OnJump()
	{
        this.CancelInvoke();

        this.animationComponent.CrossFade(this.jump.name);
        this.activeAnimation = this.animationComponent[this.jump.name];
    }

    protected void ElementalWalkAnimationFinished()
	{
		
    }

    protected void DeathAnimationFinished()
	{
        this.ai.Hide();
    }

    protected void KnockBackAnimationFinished()
	{
        this.ai.LostTrack();
    }
	
    private static string Pick(List<AnimationClip> animations)
	{
        int index = UnityEngine.Random.Range(0, animations.Count);

        return animations[index].name;
    }

    /// <summary>
    /// The forced clip becomes activeAnimation, so Update runs it at speed 1, or 0 while frozen,
    /// unless it is the walk clip.
    /// </summary>
    public void ForceAnimation(AnimationClip animation)
    {
        string animationName = animation.name;
        this.animationComponent.CrossFade(animationName);
        this.activeAnimation = this.animationComponent[animationName];
    }
	
	public void ForceLostTrack()
	{
		this.ai.LostTrack();
	}
}
