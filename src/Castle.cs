using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The castle the player defends (tag "Castle", its wall near z = 32). Its trigger collider is
/// the attack area: a krinkle that enters turns to the castle attack (AI.EnterAttackArea). Each
/// attack takes its damage from the castle's life (a special attack of a fully grown elemental
/// krinkle counts specialMultiplier times); any damage spoils the flawless stage, and at zero the
/// stage is lost. Max life grows with the castle's workshop upgrade.
/// </summary>
public class Castle : MonoBehaviour
{
	public float maxLife = 100f;
	/// <summary>Max life by workshop castle upgrade level (index); empty keeps maxLife.</summary>
	public List<float> lifeByUpgrade = new List<float>();
	public float specialMultiplier = 2f;
	/// <summary>Optional effect spawned where an attack hits (x of the attacker, on the wall).</summary>
	public GameObject hitEffect;

	public Transform cachedTransform;

	/// <summary>Life fraction (0..1) after a change, and whether it was damage (false: repair).</summary>
	public static event Action<float, bool> OnLifeChanged;

	float life;
	bool destroyed;

	public float Life { get { return life; } }

	public float MaxLife { get { return maxLife; } }

	public bool Destroyed { get { return destroyed; } }

	public float LifeFraction { get { return maxLife > 0 ? life / maxLife : 0f; } }

	void Awake()
	{
		cachedTransform = transform;
		GameManager.Castle = this;
		life = maxLife;
	}

	void OnDestroy()
	{
		if ((object)GameManager.Castle == this) GameManager.Castle = null;
	}

	/// <summary>Full life for a new stage (with the current workshop upgrade).</summary>
	public void ResetLife()
	{
		int level = UpgradeLevel();
		if (lifeByUpgrade.Count > 0)
			maxLife = lifeByUpgrade[Mathf.Clamp(level, 0, lifeByUpgrade.Count - 1)];
		life = maxLife;
		destroyed = false;
		if (OnLifeChanged != null) OnLifeChanged(1f, false);
	}

	static int UpgradeLevel()
	{
		UINamespace.Workshop workshop = UINamespace.Workshop.Instance;
		if (workshop == null || workshop.castleUpgrades == null) return 0;
		return workshop.castleUpgrades.upgradeLevel;
	}

	public void TakeDamage(Damage damage, bool withSpecial, float hitX)
	{
		if (destroyed || damage == null) return;
		float amount = damage.amount * (withSpecial ? specialMultiplier : 1f);
		if (amount <= 0f) return;

		life = Mathf.Max(0f, life - amount);
		GameManager.FlawlessStage = false;
		Debug.Log("[Castle] Hit for " + amount + ": life " + life + "/" + maxLife);
		if (hitEffect)
		{
			Vector3 at = cachedTransform.position;
			at.x = hitX;
			Spawner.Spawn(hitEffect, at, hitEffect.transform.rotation);
		}
		if (OnLifeChanged != null) OnLifeChanged(LifeFraction, true);

		if (life <= 0f)
		{
			destroyed = true;
			Debug.Log("[Castle] Destroyed");
			if (GameManager.LevelManager) GameManager.LevelManager.Lose();
			else
			{
				GameManager.StageVictory = false;
				GameCycle.FinishGame();
			}
		}
	}

	/// <summary>Gives back a fraction of the max life (e.g. 0.25 for a quarter).</summary>
	public void RegenerateLife(float fraction)
	{
		if (destroyed) return;
		life = Mathf.Min(maxLife, life + maxLife * fraction);
		if (OnLifeChanged != null) OnLifeChanged(LifeFraction, false);
	}

	void OnTriggerEnter(Collider other)
	{
		AI ai = AttackerOf(other);
		if (ai) ai.EnterAttackArea();
	}

	void OnTriggerExit(Collider other)
	{
		AI ai = AttackerOf(other);
		if (ai) ai.ExitAttackArea();
	}

	static AI AttackerOf(Collider other)
	{
		if (other == null || other.GetComponent<Krinkle>() == null) return null;
		return other.GetComponentInChildren<AI>();
	}
}
