using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Forces from outside that act on a creature's motor (it sits on the krinkle root, beside Health
/// and MovementMotor). Hits of a knockback element (wind) push it back and raise OnKnockBack; hits
/// of a freezing element (ice) freeze it for the crown of ice's time; Stop halts it for a while.
/// The motor adds PushVelocity to its own movement; the push slows down by pushDeceleration.
/// </summary>
public class ExternalForces : MonoBehaviour
{
	public Health health;
	public MovementMotor motor;

	public List<Element> knockbackElements = new List<Element> { Element.Air };
	public float knockbackStrength = 8f;
	public float pushDeceleration = 10f;

	public List<Element> freezeElements = new List<Element> { Element.Water };
	public float defaultFrozenTime = 3f;

	public event Action OnKnockBack;

	Vector3 push;
	float frozenUntil = -1f;
	float stoppedUntil = -1f;
	bool knockedBack;

	public bool Frozen { get { return Time.time < frozenUntil; } }

	public bool Stopped { get { return Time.time < stoppedUntil; } }

	public bool KnockedBack
	{
		get { return knockedBack; }
		set { knockedBack = value; }
	}

	/// <summary>The push (m/s) the motor adds to its movement this frame.</summary>
	public Vector3 PushVelocity { get { return Stopped ? Vector3.zero : push; } }

	void Awake()
	{
		if (!health) health = GetComponent<Health>();
		if (!motor) motor = GetComponent<MovementMotor>();
		if (health) health.OnDamage += OnDamage;
	}

	void OnDestroy()
	{
		if (health) health.OnDamage -= OnDamage;
	}

	void OnEnable()
	{
		push = Vector3.zero;
		frozenUntil = -1f;
		stoppedUntil = -1f;
		knockedBack = false;
	}

	void FixedUpdate()
	{
		if (push == Vector3.zero) return;
		float m = push.magnitude - pushDeceleration * Time.deltaTime;
		push = m > 0 ? push.normalized * m : Vector3.zero;
	}

	void OnDamage(Damage damage)
	{
		if (freezeElements.Contains(damage.type) && CanFreeze())
			Freeze(FrozenTime());

		if (knockbackElements.Contains(damage.type))
			KnockBack(new Vector3(0f, 0f, -knockbackStrength));
	}

	/// <summary>
	/// Pushes back and raises OnKnockBack. Ignored while the motor is off (airborne, jumping on
	/// the castle, underground); a dying creature still slides back but raises nothing.
	/// </summary>
	public void KnockBack(Vector3 force)
	{
		if (motor && !motor.enabled) return;
		push = force;
		knockedBack = true;
		if (health && health.Dead) return;
		if (OnKnockBack != null) OnKnockBack();
	}

	/// <summary>Pushes a boss by force (decelerating); a zero force stops the push at once.</summary>
	public void KnockBackBoss(Vector3 force)
	{
		push = force;
	}

	/// <summary>Freezes for the given seconds (a later freeze extends it).</summary>
	public void Freeze(float seconds)
	{
		frozenUntil = Mathf.Max(frozenUntil, Time.time + seconds);
	}

	/// <summary>Halts the creature and its push for the given seconds.</summary>
	public void Stop(float seconds)
	{
		push = Vector3.zero;
		stoppedUntil = Mathf.Max(stoppedUntil, Time.time + seconds);
	}

	bool CanFreeze()
	{
		Krinkle k = GetComponent<Krinkle>();
		if (!k) return true;
		switch (k.type)
		{
			case Krinkle.EnumType.Water:
			case Krinkle.EnumType.Robot:
			case Krinkle.EnumType.Undead:
			case Krinkle.EnumType.King:
				return false;
		}
		return true;
	}

	static SkillManager skills;

	/// <summary>The crown of ice's frozen time; defaultFrozenTime without a skill manager.</summary>
	float FrozenTime()
	{
		if (!skills) skills = (SkillManager)FindObjectOfType(typeof(SkillManager));
		return skills != null && skills.crownOfIce != null ? skills.crownOfIce.FrozenTime : defaultFrozenTime;
	}
}
