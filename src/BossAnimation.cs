/*
 * Plays a boss's legacy clips: a one-shot presentation on enable, a walk whose speed follows the
 * motor, and a death cross-fade. While the presentation is active, Update leaves its speed alone,
 * so the speed set through the static CameraAnimation.OnBossPresentation event holds. Death
 * disables this component, terminates the level manager's current wave, and destroys any stun
 * particle spawned by InstatiateStunParticle.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossAnimation : MonoBehaviour
{
    public MovementMotor motor;
    public Health health;
    public ExternalForces externalForces;

    public AnimationClip walk;
    public AnimationClip knockBack;
    public AnimationClip death;
    public AnimationClip presentation;
    public List<GameObject> particlesList;

    public Transform headTarget;
    public Vector3 relativeStunPosition;
    public BossKnockbackMoveController bossKnockbackMoveController;

    protected Animation animationComponent;
    protected AnimationState activeAnimation;
    protected string lastAnimation;

    protected GameObject stun;

    protected virtual void Awake()
	{
        animationComponent = GetComponent<Animation>();
        animationComponent.wrapMode = WrapMode.Loop;

        animationComponent[this.knockBack.name].wrapMode = WrapMode.Once;
        animationComponent[this.death.name].wrapMode = WrapMode.Once;
        animationComponent[this.walk.name].wrapMode = WrapMode.Loop;
        animationComponent[this.presentation.name].wrapMode = WrapMode.Once;

        this.health.OnDeath += OnDeath;
        this.externalForces.OnKnockBack += OnKnockBack;
        // The handler sits on a static event, so OnDestroy must remove it, or the event would keep
        // calling into a destroyed component.
        CameraAnimation.OnBossPresentation += this.OnBossPresentationSlow;
    }

    protected virtual void OnEnable()
    {
        this.animationComponent.CrossFade(this.presentation.name);
        this.activeAnimation = this.animationComponent[this.presentation.name];
    }

    protected virtual void Update()
	{
        // activeAnimation must already be set here; OnEnable assigns it before the first Update.
        if (this.activeAnimation.name == this.presentation.name)
            return;

        float animationSpeed = (this.activeAnimation.name == this.walk.name) ? motor.MovementMagnitude() : 1f;

        if (this.activeAnimation)
            this.activeAnimation.speed = animationSpeed;
    }
	
	protected virtual void OnDestroy()
	{
        this.health.OnDeath -= OnDeath;
        externalForces.OnKnockBack -= OnKnockBack;
        CameraAnimation.OnBossPresentation -= this.OnBossPresentationSlow;
    }

	public virtual void OnDeath(Damage damage)
	{
		animationComponent.CrossFade(this.death.name);
		
		// Disabling the component stops Update from adjusting clip speeds after death.
		this.enabled = false;
		
		GameManager.LevelManager.CurrentWave.Terminate();

        if (this.stun != null)
            Object.DestroyObject(this.stun);
    }

    public virtual void OnWalk()
	{
        this.animationComponent.CrossFade(this.walk.name);
        this.activeAnimation = this.animationComponent[this.walk.name];
    }

    /// <summary>
    /// This is empty here but stays subscribed to the knockback event; subclasses can override it.
    /// </summary>
    protected virtual void OnKnockBack()
	{

    }

    public void OnPresentation()
	{
        this.animationComponent.CrossFade(this.presentation.name);
        this.activeAnimation = this.animationComponent[this.presentation.name];
    }
	
	private void OnBossPresentationSlow(float speed)
	{
        animationComponent[this.presentation.name].speed = speed;
	}
	
    protected static string Pick(List<AnimationClip> animations)
	{
        int index = UnityEngine.Random.Range(0, animations.Count);

        return animations[index].name;
    }
	
	/// <summary>
	/// particlesList must hold an object named FX_Stun, or GetParticle returns null and reading its
	/// transform throws. The spawned stun is kept so that OnDeath can destroy it.
	/// </summary>
	protected void InstatiateStunParticle()
	{
		GameObject particle = this.GetParticle("FX_Stun");
        Vector3 instantiatePosition = this.headTarget.position + this.relativeStunPosition;

        this.stun = Spawner.Spawn(particle, instantiatePosition, particle.transform.localRotation);
    }

    /// <summary>
    /// Searches in list order and returns the first entry whose name matches, or null when none
    /// does.
    /// </summary>
    protected GameObject GetParticle(string particleName)
	{
        GameObject particle = null;
        foreach (GameObject p in this.particlesList)
		{
            if (p.name == particleName)
			{
                particle = p;
                break;
            }
        }
        return particle;
    }
}
