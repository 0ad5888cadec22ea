using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A barrel rolling to the castle with something inside. Like the krinkle AIs it sits on a child
/// of the root (Health, MovementMotor, Rigidbody, collider) with its behaviours below: launch
/// until it lands (LaunchMoveController calls Walking), then rolling. Broken, it drops what it
/// carries (the drop prefab, else the resource "PickUps/&lt;content&gt;") where it lies; the
/// break clip (or dropDelay) hides it and BarrelFX dissolves it. A barrel that reaches the castle
/// explodes there: it is gone and its content lost, the castle unharmed.
/// </summary>
public class BarrelAI : MonoBehaviour
{
	public Health health;
	public MovementMotor motor;
	public MonoBehaviour behaviourOnLaunch;
	public MonoBehaviour behaviourOnWalk;

	/// <summary>The power-up inside (PowerUp.Type name), set by the wave that spawns it.</summary>
	public string content;
	/// <summary>What is dropped when broken; when empty, "PickUps/" + content is loaded.</summary>
	public GameObject drop;
	/// <summary>Optional effect of the explosion at the castle.</summary>
	public GameObject explosionEffect;
	/// <summary>Distance (z) from the castle at which the barrel explodes.</summary>
	public float explodeDistance = 1f;
	public float hideDelay = 3f;

	public event Action OnHide;

	List<MonoBehaviour> behaviours;
	bool hidden;
	bool exploded;

	void Awake()
	{
		Transform root = transform.parent != null ? transform.parent : transform;
		if (!health) health = root.GetComponent<Health>();
		if (!motor) motor = root.GetComponent<MovementMotor>();
		behaviours = new List<MonoBehaviour>();
		if (behaviourOnLaunch) behaviours.Add(behaviourOnLaunch);
		if (behaviourOnWalk) behaviours.Add(behaviourOnWalk);
		if (health) health.OnDeath += OnDeath;
	}

	void OnDestroy()
	{
		if (health) health.OnDeath -= OnDeath;
	}

	void OnEnable()
	{
		hidden = false;
		exploded = false;
		CancelInvoke();
		behaviours.ForEach(b => b.enabled = false);
		if (behaviourOnLaunch) behaviourOnLaunch.enabled = true;
		else Walking();
	}

	/// <summary>On the ground: it rolls.</summary>
	public void Walking()
	{
		if (health && health.Dead) return;
		behaviours.ForEach(b => b.enabled = false);
		if (behaviourOnWalk) behaviourOnWalk.enabled = true;
		else if (motor) motor.movementDirection = Vector3.forward;
	}

	void Update()
	{
		if (exploded || (health && health.Dead) || !motor) return;
		Vector3 position = motor.cachedTransform.position;
		if (position.y < -10f)
		{
			Destroy();
			return;
		}
		Castle castle = GameManager.Castle;
		if (castle && castle.cachedTransform.position.z - position.z <= explodeDistance) Explode();
	}

	void Explode()
	{
		exploded = true;
		if (explosionEffect) Spawner.Spawn(explosionEffect, motor.cachedTransform.position, explosionEffect.transform.rotation);
		Destroy();
	}

	void OnDeath(Damage damage)
	{
		behaviours.ForEach(b => b.enabled = false);
		if (motor) motor.movementDirection = Vector3.zero;
		Drop();
		Invoke("Hide", hideDelay);
	}

	void Drop()
	{
		GameObject prefab = drop;
		if (prefab == null && !string.IsNullOrEmpty(content)) prefab = Resources.Load("PickUps/" + content) as GameObject;
		if (prefab == null) return;
		Vector3 position = motor ? motor.cachedTransform.position : transform.position;
		GameObject item = Spawner.Spawn(prefab, position, prefab.transform.rotation);
		item.SetActive(true);
	}

	/// <summary>Starts the disappearance once (OnHide dissolves it; nobody listening: removed now).</summary>
	public void Hide()
	{
		if (hidden) return;
		hidden = true;
		CancelInvoke("Hide");
		if (OnHide != null) OnHide();
		else Destroy();
	}

	/// <summary>Removes the barrel from the stage.</summary>
	public void Destroy()
	{
		if (this == null || !gameObject.activeInHierarchy) return;
		Krinkle.Remove(transform.parent != null ? transform.parent.gameObject : gameObject);
	}
}
