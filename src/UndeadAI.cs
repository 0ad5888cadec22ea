/*
 * Runs the undead boss's attack loop. After each randomly timed wait, RandomAttack gathers the
 * attacks that cooldowns and combo limits allow and picks one by weighted chance. Mist, regen and
 * acid spit are separate behaviours. Each cast goes through InitiateAttack, which re-rolls the
 * wait and disables every listed behaviour so that only the chosen one gets enabled. A double acid
 * attack fires a second shot 1.2 s later into a different lane. A boss knockback cancels that
 * pending shot and delays the next attack. Damage updates the HUD and may switch to another
 * Parameters entry by life percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UndeadAI : BossAI
{
	public AIMist behaviourMist;

	public MonoBehaviour behaviourRegen;

	public MonoBehaviour behaviourAcidSpit;

	/// <summary>
	/// One tuning set per band of remaining life percentage; the bands are chosen by
	/// UpdateLifeRange.
	/// </summary>
	public List<UndeadAI.Parameters> lifeRanges;

	private UndeadAI.Parameters currentParameters;

	public event Action OnRegen;

	public event Action OnCastMist;

	public event Action<int> OnAcidAttack;

	public event Action<bool> OnDoubleAttack;

	public UndeadAI.Parameters CurrentParameters { get { return lifeRanges[currentLifeRange]; } }

	public event Action<Damage> OnDamageTaken;

	public event Action<float> OnKnockbackBegin;

	/// <summary>
	/// Set by CastMist. While it is true, the mist cooldown also includes mistDuration.
	/// </summary>
	public bool mistEnable;

	private float lastLoopTime;

	/// <summary>
	/// Starts high so that no attack is chosen until a band switch or a cast rolls a real wait.
	/// </summary>
	private float nextLoopTime = 1000f;

	private float lastMistTime;

	private float lastAcidDoubleTime;

	/// <summary>
	/// regenCombo counts regens since the last mist or acid shot, and acidCombo counts acid shots
	/// since the last mist or regen. Each is compared with its own combo limit.
	/// </summary>
	private int regenCombo;

	private int acidCombo;

	private bool isKnockedback;

	/// <summary>
	/// Holds doubleShot while the first shot of a double is fired, then the lane that shot used, so
	/// SecondShot can avoid that lane.
	/// </summary>
	private UndeadAI.Shot lastShot;

	public float LastMistTime {
		get {
			return lastMistTime;
		}
		set {
			lastMistTime = value;
		}
	}

    public bool IsKnockedback
    {
        get
        {
            return isKnockedback;
        }
        set
        {
            isKnockedback = value;
        }
    }

    public bool MistEnable
    {
        get
        {
            return mistEnable;
        }
        set
        {
            mistEnable = value;
        }
    }

	protected override void Awake ()
	{
		base.Awake();
		behaviours.Add(behaviourMist);
		behaviours.Add(behaviourRegen);
		behaviours.Add(behaviourAcidSpit);
		// Stepping i back after a removal keeps the next element from being skipped, so unassigned
		// behaviour fields are dropped.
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
		UpdateLifeRange();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		health.OnDamage -= OnDamage;
	}

	/// <summary>
	/// The empty override means the base reaction to a knockback does not run for this boss.
	/// </summary>
	protected override void OnKnockBack ()
	{
	}

	protected void OnDamage ( Damage damage )
	{
		if (health.Dead)
			return;
		UpdateLifeRange();
		UIUndeadHeath.Instance.UpdateHud(health.Life / health.MaxLife);
		// Hits during a boss knockback still update the HUD and the band but raise no
		// OnDamageTaken.
		if (behaviourBossKnockback.enabled)
			return;
		if (OnDamageTaken != null)
			OnDamageTaken(damage);
	}

	/// <summary>
	/// Clears the spits, the swallow collider and the mist through components on the behaviour
	/// objects. OnDeath does not call this.
	/// </summary>
	public void DisableFXOnDeath ()
	{
		behaviourAcidSpit.GetComponent<UndeadSpitController>().DestroyAllSpits();
		behaviourRegen.GetComponent<UndeadSwallowController>().DisableSwallowCollider();
		behaviourMist.GetComponent<AIMist>().DisableMist();				
	}

	private void Update ()
	{
		// No timers advance during the presentation, so the first wait starts from the mist cast
		// in FinishedPresentation.
		if (onPresentation)
			return;
		lastLoopTime += Time.deltaTime;
		lastMistTime += Time.deltaTime;
		lastAcidDoubleTime += Time.deltaTime;
		// Passes every frame until an attack or the no-action branch resets the timer.
		if (lastLoopTime > nextLoopTime)
		{
			RandomAttack();
		}
	}

	public override void LostTrack ()
	{
		behaviours.ForEach(b => b.enabled = false); // Deactivate all
		if (health.Dead)// If dead, leave as deactivated
			return;
		//Reactivate correct behaviour
		behaviourOnCastleAttack.enabled = insideAttackArea;
		behaviourOnWalk.enabled = !insideAttackArea;
	}

	public override void DuringKnockBackAction ()
	{
		base.DuringKnockBackAction();
		// Each call pushes the boss along negative z by knockbackStrength.
		externalForces.KnockBackBoss(new Vector3(0, 0, -knockbackStrength));
	}

	private void InitiateAttack ()
	{
		// The wait is re-rolled before the death check. Disabling every listed behaviour leaves
		// the caller to enable only its own.
		lastLoopTime = 0;
		nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
		if (health.Dead)
			return;
		behaviours.ForEach(b => b.enabled = false);
	}

	/// <summary>
	/// Appends a running total: weights 10, 20 and 30 give the list [10, 30, 60].
	/// </summary>
	private List<int> FillAttackListChance ( List<int> p_attackListChance, int p_chance )
	{
		// Returns the same list it was given, with one more running total. A weight of 0 repeats
		// the previous total, so that entry is never chosen unless every total is 0.
		if (p_attackListChance.Count == 0)
		{
			p_attackListChance.Add(p_chance);				
		}
		else
		{
			int total = p_attackListChance[p_attackListChance.Count - 1];
			total += p_chance;
			p_attackListChance.Add(total);
		}

		return p_attackListChance;
	}

	private int AttackIndex ( List<int> p_attackListChance )
	{
		// The random value falls in [0, last total); the first total that is above the value is
		// chosen.
		int randomIndex = UnityEngine.Random.Range(0, p_attackListChance[p_attackListChance.Count - 1]); // It's min inclusive, max exclusive
		// Example with totals [10, 30, 60]: a roll of 25 is first exceeded by 30, giving index 1.
		// If no total exceeds the roll, slot stays 0.
		int slot = 0;
		for (int i = slot; i < p_attackListChance.Count; i++)
		{
			if (p_attackListChance[i] > (randomIndex))
			{
				slot = i;
				break;
			}
		}

		return slot;
	}

	public void RandomAttack ()
	{
		if (health.dead)
			return;
		// Refreshes the band first so that eligibility and weights use the current life
		// percentage.
		UpdateLifeRange();

		// The two lists run in parallel. attackIndexList holds attack ids 0 to 3 and
		// attackListChance holds their running weight totals, so the index that AttackIndex
		// returns maps back to an id.
		List<int> attackIndexList = new List<int>();
		List<int> attackListChance = new List<int>();
		float mistMinCastTime;
		// Example: with mistDuration 5 and mistMinCastTime 10, mist becomes eligible again only
		// after more than 15 s once it has been cast.
		if (mistEnable)
		{
			mistMinCastTime = currentParameters.mistDuration +
				currentParameters.mistMinCastTime;
		}
		else
		{
			mistMinCastTime = currentParameters.mistMinCastTime;
		}

		// Mist Attack filter requisites
		if (lastMistTime > mistMinCastTime)
		{
			attackIndexList.Add( 0 );
			attackListChance = FillAttackListChance( attackListChance, currentParameters.mistChance );
		}

		// Double Attack filter requisites
		if (lastAcidDoubleTime > currentParameters.acidDoubleMinCastTime && currentParameters.acidDoubleChance > 0 && acidCombo < currentParameters.acidComboLimit)
        {
			attackIndexList.Add( 1 );
			attackListChance = FillAttackListChance( attackListChance, currentParameters.acidDoubleChance );
        }				

		// Undead Regen Attack filter requisites
		if (regenCombo < currentParameters.regenComboLimit && currentParameters.regenChance > 0)
		{
			attackIndexList.Add( 2 );
			attackListChance = FillAttackListChance( attackListChance, currentParameters.regenChance );
		}
			

		// Undead Acid Spit Attack filter requisites
		if (acidCombo < currentParameters.acidComboLimit)
        {
			attackIndexList.Add( 3 );
			attackListChance = FillAttackListChance( attackListChance, currentParameters.acidChance );
		}

		// Example: with mist on cooldown and double, regen and spit eligible at weights 20, 30 and
		// 50, the ids are [1, 2, 3] and the totals [20, 50, 100]. A roll of 60 picks index 2,
		// which is id 3, a single spit.
		if(attackIndexList.Count > 0)
        {
			int index = AttackIndex(attackListChance);
			int randomIndex = attackIndexList[index];

			Debug.Log(randomIndex);
			switch (randomIndex)
			{
				// Mist Attack
				case 0:
					CastMist();
					break;
				// Double Acid
				case 1:
					DoubleAcidShot();
					break;
				// Undead Regen
				case 2:
					Regen();
					break;
				// Undead Acid Spit
				case 3:
					AcidShot();
					break;
			}

		}
		else
        {
			// Nothing is eligible, so only the wait is re-rolled and the loop tries again after
			// it.
			Debug.Log("No Actions allowed!");
			lastLoopTime = 0f;
			nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
		}
	}

	/// <summary>
	/// Activated when presentation is over
	/// </summary>
	public override void FinishedPresentation ()
	{
		// The mist is cast before onPresentation is cleared, so the timers in Update start
		// counting from this cast.
		CastMist();
		onPresentation = false;
	}

	#region Mist

	public void CastMist ()
	{
		Debug.Log("[Undead] attack: mist");
		SoundFXManager.Play("Undead_CastMist");
		InitiateAttack();
		// A mist clears both combo counters, so regens and spits become available again.
		lastMistTime = 0f;
		regenCombo = 0;
		acidCombo = 0;
		behaviourMist.enabled = true;
		mistEnable = true;
		if (OnCastMist != null)
			OnCastMist();
	}

	#endregion


	#region 	AcidSpit 

	/// <summary>
	/// With singleShot, any lane with a positive weight can be chosen and lastShot is left alone.
	/// With any other value, the lane named by p_lastShot is left out and the chosen lane is stored
	/// in lastShot.
	/// </summary>
	private void AcidShot (UndeadAI.Shot p_lastShot = Shot.singleShot)
	{
		List<int> attackIndexList = new List<int>();
		List<int> attackListChance = new List<int>();

		InitiateAttack();
		// A spit breaks a regen streak.
		regenCombo = 0;
		int shot = 0;

		if(p_lastShot == Shot.singleShot)
		{ 
			if (OnDoubleAttack != null)
				OnDoubleAttack(false);

			if (currentParameters.acidShotCenterChance > 0)
			{
				attackIndexList.Add( 0 );
				attackListChance = FillAttackListChance( attackListChance, currentParameters.acidShotCenterChance );
			}
			if (currentParameters.acidShotLeftChance > 0)
			{
				attackIndexList.Add( 1 );
				attackListChance = FillAttackListChance( attackListChance, currentParameters.acidShotLeftChance );
			}
			if (currentParameters.acidShotRightChance > 0)
			{
				attackIndexList.Add( 2 );
				attackListChance = FillAttackListChance( attackListChance, currentParameters.acidShotRightChance );
			}
				
			int index = AttackIndex( attackListChance );
			shot = attackIndexList[index];

		}
		else
		{ 
			// OnDoubleAttack reports true only for the first shot of a double, which is passed
			// doubleShot. The follow-up shot passes a lane and reports false.
			if (p_lastShot == Shot.doubleShot)
			{ 
				if (OnDoubleAttack != null)
					OnDoubleAttack(true);
			}
            else
            {
				if (OnDoubleAttack != null)
					OnDoubleAttack(false);
			}					
				

			// doubleShot matches no lane, so the first shot of a double may use any lane. The
			// second shot, given that lane, cannot repeat it.
			if (currentParameters.acidShotCenterChance > 0 && p_lastShot != Shot.center)
			{
				attackIndexList.Add( 0 );
				attackListChance = FillAttackListChance( attackListChance, currentParameters.acidShotCenterChance );
			}
			if (currentParameters.acidShotLeftChance > 0 && p_lastShot != Shot.left)
			{
				attackIndexList.Add( 1 );
				attackListChance = FillAttackListChance( attackListChance, currentParameters.acidShotLeftChance );
			}
			if (currentParameters.acidShotRightChance > 0 && p_lastShot != Shot.right)
			{
				attackIndexList.Add( 2 );
				attackListChance = FillAttackListChance( attackListChance, currentParameters.acidShotRightChance );
			}

			int index = AttackIndex( attackListChance );
			shot = attackIndexList[index];

			// Lane ids 0, 1 and 2 map to center, left and right. This stored lane is the value
			// SecondShot passes back.
			switch (shot)
			{
				case 0:
					lastShot = Shot.center;
					break;
				case 1:
					lastShot = Shot.left;
					break;
				case 2:
					lastShot = Shot.right;
					break;
			}
		}
		
		// Counts once per shot, so a double attack adds two.
		acidCombo++;
		Debug.Log("[Undead] attack: acid spit " + (shot == 0 ? "centre" : shot == 1 ? "left" : "right"));
		behaviourAcidSpit.enabled = true;
		// Listeners receive the lane id 0, 1 or 2.
		if (OnAcidAttack != null)
			OnAcidAttack(shot);
	}

	private void DoubleAcidShot ()
	{
		lastAcidDoubleTime = 0f;
		lastShot = Shot.doubleShot;
		AcidShot(lastShot);
		// Invoked by name after 1.2 s. BossKnockback cancels it with CancelInvoke using the same
		// name.
		Invoke("SecondShot", 1.2f);
	}

	private void SecondShot ()
	{
		// Goes through InitiateAttack again, which re-rolls the wait and disables the behaviours
		// before the spit is re-enabled.
		AcidShot(lastShot);
	}

	#endregion

	#region 	Undead Regen

	private void Regen ()
	{
		Debug.Log("[Undead] attack: swallow");
		SoundFXManager.Play("Undead_Regen");
		InitiateAttack();
		// Consecutive regens count toward regenComboLimit, and a regen resets the acid combo.
		regenCombo++;
		acidCombo = 0;
		behaviourRegen.enabled = true;
		if (OnRegen != null)
			OnRegen();
	}

	#endregion

	/// <summary>
	/// The push along negative z comes from DuringKnockBackAction, not from this method.
	/// </summary>
	public void BossKnockback ()
	{
		if (health.Dead)
			return;
		Debug.Log("[Undead] knocked back");
		// A negative timer delays the next attack until knockbackDuration has passed; a pending
		// second acid shot is dropped.
		lastLoopTime = -currentParameters.knockbackDuration;
		CancelInvoke("SecondShot");
		behaviours.ForEach(b => b.enabled = false);
		behaviourBossKnockback.enabled = true;

		// Notify controller
		if (OnKnockbackBegin != null)
			OnKnockbackBegin(CurrentParameters.knockbackDuration);
	}

	public override void FinishBossKnockback ()
	{
		base.FinishBossKnockback();
		LostTrack();
		// Cleared after LostTrack has restored walking or the castle attack.
		isKnockedback = false;
	}

	public override void FinishBossStun ()
	{			
		// Applies a zero knockback vector without calling the base method.
		externalForces.KnockBackBoss(new Vector3(0, 0, 0));
	}

	public void RiseFromKnockBack ( float time )
	{			
		// Invoked by name, so the CancelInvoke for SecondShot does not affect it.
		Invoke("FinishBossKnockback", time);				
	}

	protected override void OnDeath ( Damage damage )
	{
		// The HUD is set to zero here because OnDamage stops before its HUD update once health is
		// dead.
		UIUndeadHeath.Instance.UpdateHud(0f);
		base.OnDeath(damage);
		SoundFXManager.Play("Undead_Death");
	}

	/// <summary>
	/// Checks to see if boss needs and changes to a different set of values based on it's health
	/// </summary>
	private void UpdateLifeRange ()
	{
		// Example: 62.4 of 100 life truncates to 62, which fits a band with bounds 50 and 75
		// inclusive. A match that is already current stops the loop, while after a switch a later
		// overlapping band can still take over.
		int life = (int)(health.Life / health.MaxLife * 100);
		for (int i = 0; i < lifeRanges.Count; i++)
		{
			if (life >= lifeRanges[i].lifeRangeMin && life <= lifeRanges[i].lifeRangeMax)
			{
				if (i == currentLifeRange)
					return;
				currentLifeRange = i;
				currentParameters = CurrentParameters;
				// Only the wait is re-rolled; lastLoopTime keeps counting.
				nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
			}
		}
	}

	/// <summary>
	/// Chance fields are relative weights summed into running totals. A lane chance of 0 leaves
	/// that lane out, and all times are in seconds.
	/// </summary>
	[Serializable]
	public class Parameters
	{
		public int lifeRangeMin;
		public int lifeRangeMax;
		public float loopTimeMin;
		public float loopTimeMax;
		public int mistChance;
		public float mistDuration;
		public float mistMinCastTime;
		public float mistMinionsSpawnRate;
		public float knockbackDuration;
		public int mistMinionsNumber;
		public int regenChance;
		public int regenComboLimit;
		public int acidChance;
		public int acidComboLimit;
		public int acidShotCenterChance;
		public int acidShotLeftChance;
		public int acidShotRightChance;
		public int acidDoubleChance;
		public float acidDoubleMinCastTime;
	}

	/// <summary>
	/// singleShot and doubleShot mark the kind of call to AcidShot; center, left and right record
	/// the lane the last shot used.
	/// </summary>
	private enum Shot
	{

		singleShot = 0,
		doubleShot = 1,

		center = 2,
		left = 3,
		right = 4
	}

}
