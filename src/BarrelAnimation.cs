/*
 * Drives a barrel's legacy Animation component. A looping bounce clip plays at a speed that
 * follows the motor's movement. The Health death event starts a one-shot death clip, and
 * DeathAnimationFinished then hides the barrel through the AI.
 */
using System;
using UnityEngine;

public class BarrelAnimation : MonoBehaviour
{
    public MovementMotor motor;
    public Health health;
    public BarrelAI ai;

    public AnimationClip death;
    public AnimationClip bounce;

    private Animation animationComponent;

    void Awake()
	{
        this.animationComponent = this.GetComponent<Animation>();
        this.animationComponent.wrapMode = WrapMode.Loop;
        // Death is the only clip set to play once; every other clip loops by the component
        // default.
        this.animationComponent[this.death.name].wrapMode = WrapMode.Once;

        this.health.OnDeath += new Action<Damage>(OnDeath);
    }

	void OnEnable()
	{
		this.OnRoll();
	}

    protected virtual void Update()
	{
        float movementMagnitude = this.motor.MovementMagnitude();

        // Speed equals the movement magnitude, so a barrel standing still holds its bounce at
        // speed zero.
        this.animationComponent[this.bounce.name].speed = movementMagnitude;
    }
	
	void OnDestroy()
	{
        this.health.OnDeath -= new Action<Damage>(OnDeath);
    }
	
    private void OnDeath(Damage damage)
	{
        this.animationComponent.CrossFade(this.death.name);
    }
	
	private void OnRoll()
	{
        this.animationComponent.CrossFade(this.bounce.name);
    }

    private void DeathAnimationFinished()
	{
        this.ai.Hide();
    }
}
