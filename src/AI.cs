using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the creature AIs. It sits on a child of the krinkle root (which holds Krinkle, Health,
/// MovementMotor, ExternalForces, Rigidbody and the collider) and keeps exactly one behaviour
/// (a MonoBehaviour on a grandchild) enabled: walk, castle attack or knockback here, more in the
/// subclasses. The castle's attack area sets insideAttackArea through EnterAttackArea/ExitAttackArea.
/// </summary>
public class AI : MonoBehaviour
{
	public Health health;
	public MovementMotor motor;
	public Krinkle krinkle;
	protected ExternalForces externalForces;

	public MonoBehaviour behaviourOnWalk;
	public MonoBehaviour behaviourOnCastleAttack;
	public MonoBehaviour behaviourOnKnockBack;

	/// <summary>Seconds after death before the body is hidden when no death clip event hides it first.</summary>
	public float hideDelay = 3f;

	protected List<MonoBehaviour> behaviours;
	protected bool insideAttackArea;
	protected bool castRay;

	public event Action OnWalk;
	public event Action OnAttack;
	public event Action OnJump;
	public event Action OnHide;

	bool hidden;

	public bool CastRay
	{
		get { return castRay; }
		set { castRay = value; }
	}

	protected virtual void Awake()
	{
		Transform root = transform.parent != null ? transform.parent : transform;
		if (!health) health = root.GetComponent<Health>();
		if (!motor) motor = root.GetComponent<MovementMotor>();
		if (!krinkle) krinkle = root.GetComponent<Krinkle>();
		externalForces = root.GetComponent<ExternalForces>();
		if (krinkle && !krinkle.krinkleAI) krinkle.krinkleAI = this;

		behaviours = new List<MonoBehaviour>();
		if (behaviourOnWalk) behaviours.Add(behaviourOnWalk);
		if (behaviourOnCastleAttack) behaviours.Add(behaviourOnCastleAttack);
		if (behaviourOnKnockBack) behaviours.Add(behaviourOnKnockBack);

		if (health) health.OnDeath += OnDeath;
		if (externalForces) externalForces.OnKnockBack += OnKnockBack;
	}

	protected virtual void OnEnable()
	{
		insideAttackArea = false;
		castRay = false;
		hidden = false;
		CancelInvoke("HideAfterDeath");
	}

	protected virtual void OnDestroy()
	{
		if (health) health.OnDeath -= OnDeath;
		if (externalForces) externalForces.OnKnockBack -= OnKnockBack;
	}

	/// <summary>Picks castle attack inside the attack area, walking otherwise.</summary>
	public virtual void LostTrack()
	{
		if (health.Dead) return;
		behaviours.ForEach(b => b.enabled = false);
		if (behaviourOnCastleAttack) behaviourOnCastleAttack.enabled = insideAttackArea;
		if (behaviourOnWalk) behaviourOnWalk.enabled = !insideAttackArea;
	}

	/// <summary>Pushed back: only the knockback behaviour runs (it calls LostTrack when it ends).</summary>
	protected virtual void OnKnockBack()
	{
		if (health.Dead || !behaviourOnKnockBack) return;
		behaviours.ForEach(b => b.enabled = false);
		behaviourOnKnockBack.enabled = true;
	}

	/// <summary>
	/// Stops every behaviour and what was queued; the body is hidden by the death clip's event or
	/// after hideDelay.
	/// </summary>
	protected virtual void OnDeath(Damage damage)
	{
		hidden = false;
		behaviours.ForEach(b => { if (b) b.enabled = false; });
		if (motor) motor.movementDirection = Vector3.zero;
		CancelInvoke();
		Invoke("HideAfterDeath", hideDelay);
	}

	void HideAfterDeath()
	{
		if (health.Dead) Hide();
	}

	/// <summary>The castle's attack area was entered: a walker turns to the castle attack.</summary>
	public void EnterAttackArea()
	{
		insideAttackArea = true;
		if (health.Dead) return;
		if (behaviourOnWalk && behaviourOnWalk.enabled) LostTrack();
	}

	public void ExitAttackArea()
	{
		insideAttackArea = false;
	}

	public void Walking()
	{
		if (OnWalk != null) OnWalk();
	}

	public void Attacking()
	{
		if (OnAttack != null) OnAttack();
	}

	/// <summary>
	/// Starts the disappearance once: OnHide lets the effects dissolve the body (they call Destroy
	/// when done); with nobody listening the body is removed at once.
	/// </summary>
	public void Hide()
	{
		if (hidden) return;
		hidden = true;
		CancelInvoke("HideAfterDeath");
		if (OnHide != null) OnHide();
		else Destroy();
	}

	/// <summary>Removes the creature from the stage.</summary>
	public void Destroy()
	{
		if (krinkle) krinkle.Destroy();
		else if (this != null && gameObject.activeInHierarchy)
			Krinkle.Remove(transform.parent != null ? transform.parent.gameObject : gameObject);
	}
}
