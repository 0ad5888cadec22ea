/*
 * Drives the robot boss's attack loop. After each randomly timed wait, Update chooses between
 * raising the shield and throwing a bomb, subject to cooldown, combo and state checks. Each action
 * first disables every behaviour in the behaviours list and then enables only its own. Damage from
 * the health component updates the HUD, may switch to another Parameters entry by life percentage,
 * and adds toward an overheat. Overheat and knockback end through FinishOverheat and
 * FinishBossKnockback, which use LostTrack to send the boss back to walking or attacking the
 * castle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RobotAI : BossAI
{
	/// <summary>
	/// One tuning set per health band. lifeRangeMin and lifeRangeMax are inclusive percentages of
	/// remaining life, loop times are seconds between actions, and shieldChance and bombChance are
	/// passed together to ChooseProbabilityIndex.
	/// </summary>
	[Serializable]
	public class Parameters
	{
		public int lifeRangeMin;
		public int lifeRangeMax;
		public float knockbackDuration;
		public float overheatDuration;
		public int overheatMinDamage;
		public float overheatComboTime;
		public float loopTimeMin;
		public float loopTimeMax;
		public float shieldDuration;
		public float shieldMinCastTime;
		public int shieldChance;
		public int bombChance;
		/// <summary>
		/// Bombs allowed since the last shield cast. With a limit of 3, a fourth bomb is refused
		/// until CastShield resets comboBombs.
		/// </summary>
		public int bombComboLimit;
		/// <summary>
		/// Skips the shield cooldown, and makes the shield win over bombs whenever it can be cast.
		/// </summary>
		public bool infiniteShield;
		public bool canOverheat;
	}

	public RobotShieldMoveController behaviourShield;

	public RobotBombMoveController behaviourBomb;

	public RobotOverheatController behaviourOverheat;

	public List<RobotAI.Parameters> lifeRanges;

	/// <summary>
	/// Reads lifeRanges live by currentLifeRange. The currentParameters field caches the same entry
	/// once UpdateLifeRange switches bands.
	/// </summary>
	public Parameters CurrentParameters { get { return lifeRanges[currentLifeRange]; } }

	public event System.Action OnStartShield;

	public event System.Action OnStartBombAttack;

	public event System.Action<float> OnStartOverheat;

	public event System.Action<Damage> OnDamageTaken;

	public event System.Action<float> OnKnockbackBegin;

	private RobotAI.Parameters currentParameters;

	private float totalKnockBackDuration;

	private float lastLoopTime;

	private float lastShieldTime;

	private int comboBombs;

	/// <summary>
	/// Starts high so that no action is chosen until a band switch or a cast rolls a real wait
	/// between loopTimeMin and loopTimeMax.
	/// </summary>
	private float nextLoopTime = 1000f;

	/// <summary>
	/// Overheat combo state. The first hit opens a combo, overheatComboTime counts seconds since
	/// then in Update, overheatComboDamage sums the hits, and isOverheat stops the summing while
	/// overheated.
	/// </summary>
	private bool overheatComboStarted;

	private bool isOverheat;

	private float overheatComboTime;

	private float overheatComboDamage;

	protected override void Awake ()
	{
		base.Awake();
		behaviours.Add(behaviourShield);
		behaviours.Add(behaviourBomb);
		behaviours.Add(behaviourOverheat);
		// Stepping i back after a removal keeps the element that shifts into slot i from being
		// skipped, so unassigned behaviour fields are dropped before any ForEach reaches them.
		for (int i = 0; i < behaviours.Count; i++)
		{
			if (behaviours[i] == null)
			{
				behaviours.RemoveAt(i--);
			}
		}
		health.OnDamage += OnDamage;
		// Requires at least one entry in lifeRanges.
		currentParameters = lifeRanges[0];
	}

	protected override void OnEnable ()
	{
		RaltazoInput.Instance.OnBossPresentation = true;
		base.OnEnable();
		// Picks the band that matches current health whenever the boss is enabled.
		UpdateLifeRange();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		health.OnDamage -= OnDamage;
	}

	protected void OnDamage ( Damage damage )
	{
		if (health.Dead)
			return;
		UpdateLifeRange();
		UIRobotHeath.Instance.UpdateHud(health.Life / health.MaxLife);
		// Hits that land during a boss knockback still move the HUD and the band. They raise no
		// OnDamageTaken and add nothing to the overheat combo.
		if (behaviourBossKnockback.enabled)
			return;
		if (OnDamageTaken != null)
			OnDamageTaken(damage);
		if (!currentParameters.canOverheat)
			return;
		// Example with overheatComboTime 2 and overheatMinDamage 30: hits of 10 at 0 s, 10 at 1 s
		// and 15 at 1.5 s total 35 and trigger an overheat. If the third hit came at 2.5 s
		// instead, the window would restart holding only its 15.
		if (!overheatComboStarted)
		{
			overheatComboStarted = true;
			overheatComboTime = 0f;
			overheatComboDamage = damage.amount;
		}
		else if (!isOverheat)
		{
			overheatComboDamage += damage.amount;
			// The sum added just above is discarded here, because a hit after the window has
			// expired starts a new window on its own.
			if (overheatComboTime >= currentParameters.overheatComboTime)
			{
				overheatComboTime = 0f;
				overheatComboDamage = damage.amount;
			}
			else if (overheatComboDamage >= currentParameters.overheatMinDamage)
				Overheat();
		}
	}

	protected override void OnDeath ( Damage damage )
	{
		// Zero is sent before base.OnDeath because OnDamage returns early once health reports
		// death.
		UIRobotHeath.Instance.UpdateHud(0f);
		base.OnDeath(damage);
		behaviourBomb.DestroyAllBombs();
		SoundFXManager.Play("Mecha_Death");
	}

	private void Update ()
	{
		lastLoopTime += Time.deltaTime;
		lastShieldTime += Time.deltaTime;
		overheatComboTime += Time.deltaTime;
		// lastLoopTime is reset only by a cast or by the no-action branch, so until then this
		// check passes every frame.
		if (lastLoopTime > nextLoopTime)
		{
			// The shield is preferred: a bomb is cast here only when the shield is blocked. When
			// neither action is allowed, the error branch re-rolls the wait.
			if (!CanCastShield())
			{
				if (CanCastBomb())
				{
					CastBomb();
				}
				else
				{
					Debug.LogError("No actions available for Robot!");
					lastLoopTime = 0;
					nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
				}
			}
			else if (!CanCastBomb() || currentParameters.infiniteShield)
				CastShield();
			else
			{
				// Index 0 of the weight array maps to the shield and index 1 to the bomb, so the
				// case numbers must follow that order.
				int rand = ChooseProbabilityIndex(new int[] { currentParameters.shieldChance, currentParameters.bombChance });
				switch (rand)
				{
					case 0:
						CastShield();
						break;
					case 1:
						CastBomb();
						break;
				}
			}
		}
	}

	public override void LostTrack ()
	{
		behaviours.ForEach(b => b.enabled = false); // Deactivate all
		if (health.Dead) // If dead, leave as deactivated
			return;
		//Reactivate correct behaviour
		behaviourOnCastleAttack.enabled = insideAttackArea;
		behaviourOnWalk.enabled = !insideAttackArea;
	}

	public override void FinishedPresentation ()
	{
		// The first action after the presentation is always the shield, and that cast also rolls
		// the first real wait.
		CastShield();
	}

	#region Shield

	public void CastShield ()
	{
		// The wait is re-rolled before the death check, so a dead boss stops retrying every frame.
		lastLoopTime = 0;
		nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
		if (health.Dead)
			return;
		behaviours.ForEach(b => b.enabled = false);
		Debug.Log("[Robot] attack: shield");
		behaviourShield.enabled = true;
		lastShieldTime = 0;
		// Resetting comboBombs here is what allows bombs again after bombComboLimit has been
		// reached.
		comboBombs = 0;
		if (OnStartShield != null)
			OnStartShield();
	}

	/// <summary>
	/// Checks for several requisites to activate the shield. If all are valid, returns true
	/// </summary>
	private bool CanCastShield ()
	{
		if (behaviourShield.IsShieldActive || behaviourOverheat.enabled || behaviourBossKnockback.enabled)
			return false;
		// Example: with shieldMinCastTime 8, a shield cast 5 s ago blocks another one unless
		// infiniteShield is set.
		if (!currentParameters.infiniteShield && lastShieldTime < currentParameters.shieldMinCastTime)
			return false;
		return true;
	}

	#endregion

	#region  Bombs

	public void CastBomb ()
	{
		lastLoopTime = 0;
		nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
		if (health.Dead)
			return;
		behaviours.ForEach(b => b.enabled = false);
		Debug.Log("[Robot] attack: bomb");
		behaviourBomb.enabled = true;
		// Counts toward bombComboLimit until the next shield.
		comboBombs++;
		if (OnStartBombAttack != null)
			OnStartBombAttack();
		SoundFXManager.Play("Mecha_Bomb_Attack");
	}

	public void BombHit ( int damage )
	{
		AchievementManager.EarnAchievement("mecha_bomb_back_by_tornado");
		if (behaviourShield.IsShieldActive)
			behaviourShield.Disable();
		// Valid hit, cause damage
		BossKnockback();
		// Pushes the boss along negative z by knockbackStrength.
		externalForces.KnockBackBoss(new Vector3(0, 0, -knockbackStrength));
		health.TakeDamage(new Damage(Element.None, damage, true));
		SoundFXManager.Play("Mecha_Bomb_Hit");
	}

	private bool CanCastBomb ()
	{
		return !behaviourOverheat.enabled && !behaviourOnKnockBack.enabled && !behaviourBossKnockback.enabled && comboBombs < currentParameters.bombComboLimit;
	}

	#endregion


	#region Overheat

	public void Overheat ()
	{
		if (health.Dead)
			return;
		// The duration is copied from the current band before the behaviour is enabled.
		behaviourOverheat.duration = currentParameters.overheatDuration;
		behaviours.ForEach(b => b.enabled = false);
		Debug.Log("[Robot] overheated");
		behaviourOverheat.enabled = true;
		isOverheat = true;
		if (OnStartOverheat != null)
			OnStartOverheat(CurrentParameters.overheatDuration);
		SoundFXManager.Play("Mecha_Overheat");
	}

	public void FinishOverheat ()
	{
		// Clearing both flags lets the next hit open a fresh combo.
		LostTrack();
		overheatComboStarted = false;
		isOverheat = false;
	}

	#endregion

	public void BossKnockback ()
	{
		if (health.Dead)
			return;
		behaviours.ForEach(b => b.enabled = false);
		behaviourBossKnockback.enabled = true;
		Debug.Log("[Robot] knocked back");

		// Notify controller
		if (OnKnockbackBegin != null)
			OnKnockbackBegin(CurrentParameters.knockbackDuration);
	}

	public override void FinishBossKnockback ()
	{
		base.FinishBossKnockback();
		LostTrack();
	}

	/// <summary>
	/// Checks to see if boss needs and changes to a different set of values based on it's health
	/// </summary>
	private void UpdateLifeRange ()
	{
		// Example: 37.9 of 100 life gives 37, which matches a band with lifeRangeMin 30 and
		// lifeRangeMax 40. When no band matches, nothing changes.
		int life = (int)(health.Life / health.MaxLife * 100);
		for (int i = 0; i < lifeRanges.Count; i++)
		{
			if (life >= lifeRanges[i].lifeRangeMin && life <= lifeRanges[i].lifeRangeMax)
			{
				// A matching band that is already current ends the search. After a switch the loop
				// keeps going, so with overlapping bands a later match replaces an earlier one.
				if (i == currentLifeRange)
					return;
				currentLifeRange = i;
				currentParameters = CurrentParameters;
				// Only the wait is re-rolled; lastLoopTime keeps counting from where it was.
				nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
			}
		}
	}
}
