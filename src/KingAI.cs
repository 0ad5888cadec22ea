/*
 * Runs a boss that starts timed attacks by a weighted random draw, reacts to hits with unbalance,
 * knockback and stun states, rotates an elemental weakness shown on gem meshes, and drops its life
 * to a final amount when a game clock runs out. Each frame Update advances elapsed-time counters.
 * Once a second UpdateTimeRange picks the Parameters entry whose percentage window holds the
 * clock. When the loop timer passes nextLoopTime, RandomAttack gathers the allowed attacks and
 * starts one. Every attack or state goes through InitiateAttack, which turns off all behaviours
 * before the caller enables its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class KingAI : BossAI
{
    #region Delegate Events

    public event Action OnStun;
    
    public event Action OnUnbalance;

    public event Action OnWindAttack;

    public event Action OnQuakeAttack;

    public event Action OnRainAttack;

    public event Action OnSpitKrinklesAttack;

    public event Action<Damage> OnDamageTaken;

    public event Action<float> OnKnockbackBegin;

    #endregion

    #region Variables

    /// <summary>
    /// Pairs an element with the gem mesh shown while that element is the weakness; Awake turns the
    /// list into a dictionary, so each element may appear only once, since ToDictionary throws on a
    /// duplicate key.
    /// </summary>
    [Serializable]
    public class GemByElement
    {
        public Element gemElement;

        public MeshRenderer gemMesh;
    }

    /// <summary>
    /// Overlay shown when the boss takes damage of its current weakness; DrawWeakness hides it
    /// again and rewinds its particles.
    /// </summary>
    public MeshRenderer gemBroken;

    public MonoBehaviour behaviourWind;
    public MonoBehaviour behaviourQuake;
    public MonoBehaviour behaviourRain;
    public MonoBehaviour behaviourSpitKlikles;
    public MonoBehaviour behaviourUnbalance;
    public MonoBehaviour behaviourStun;

    /// <summary>
    /// Tuning for one stage of the fight; timeRangeMin and timeRangeMax are whole percentages of
    /// gameDuration, both inclusive, and UpdateTimeRange switches to the entry whose window holds
    /// the elapsed percentage.
    /// </summary>
    [Serializable]
    public class Parameters
    {
        // killing time
        public int timeRangeMin, timeRangeMax;

        public float loopTimeMin, loopTimeMax;

        // quake

        public int quakeChance;
        /// <summary>
        /// Largest number of quakes in a row, counted in quakeCombo; casting any other attack
        /// clears the count. quakeMinCastTime is the cooldown in seconds since the last quake.
        /// </summary>
        public int quakeMaxCombo;
        public float quakeMinCastTime;

        public float quakeDamagePerUnity;
        public int quakeAmountByWave;
        public int quakeSpawnLeavesNumber;

        // rain
        public int rainChance;
        public int rainMaxCombo;
        public float rainMinCastTime;

        public int rainSpawnSwampWaterNumber;

        //wind
        public int windChance;
        public int windMaxCombo;
        public float windMinCastTime;

        //SpitKrikle

        public int spitKrikleChance;
        public int spitKrikleMaxCombo;
        public float spitKrikleMinCastTime;

        //SpitKrikleWind

        public int spitKrikleWindChance;
        public float spitKrikleWindMinCastTime;


        /// <summary>
        /// Types and counts spawned by the spit attack; their sum must be above zero for the plain
        /// spit attack to be eligible, and GetKrinklesAmount hands them out in this order.
        /// </summary>
        public SpitKrinkleType type_1;
        public int type_1_amount;
        public SpitKrinkleType type_2;
        public int type_2_amount;
        public SpitKrinkleType type_3;
        public int type_3_amount;

        // cast anim time
        public float changeWeaknessTime;

        // invoke idle
        public float invokeIdleChance;

        // unbalanced
        public float unbalancedDuration;

        // stun
        public float knockbackDuration;
        public float spellStunDuration;

        /// <summary>
        /// Damage summed since the last knockback or stun ended; reaching this amount stuns the
        /// boss, but only once stunMinTime seconds have passed since then.
        /// </summary>
        public float damageAmountToStun;
        public float stunMinTime;

        // damage type Spike effect state
        public float stingMinTime;
    }

    /// <summary>
    /// Stage entries; Awake starts on index 0, and currentLifeRange indexes this list after that.
    /// </summary>
    public List<Parameters> timeRanges;

    /// <summary>
    /// Minions registered through AddChildOnList, destroyed together by KillAllMinions.
    /// </summary>
    List<GameObject> spawnedMinions = new List<GameObject>();

    List<MeshRenderer> gemMeshList = new List<MeshRenderer>();
    public List<GemByElement> gemList;

    public float gameDuration;
    public float finalLifeAmount;

    /// <summary>
    /// Consecutive casts of each attack; casting any attack clears the other counters, and the
    /// spit-then-wind combo clears the spit counter as well.
    /// </summary>
    int windCombo, rainCombo, quakeCombo, spitKrinklesCombo;
    float lastStingTime;
    float gameCountDown;
    float lastLoopTime, nextLoopTime;
    /// <summary>
    /// Seconds since each event, advanced in Update only after the presentation and set to zero
    /// when the event happens.
    /// </summary>
    float lastWindTime,lastRainTime, lastStunTime, lastQuakeTime, damageToStun, lastUpdateTimeRange,lastSpitKrinklesTime, lastChangeWeaknessTime, lastSpitKrinklesWindTime;

    bool isKnockedback, isUnbalance;
    bool timeOver;
    bool stopClock;

    /// <summary>
    /// Sum of the three spawn counts of the current stage, recomputed by UpdateTimeRange.
    /// </summary>
    int krinklesToSpawnAmount;

    Element currentWeakness;

    Parameters currentParameters;
    Dictionary<Element, MeshRenderer> gemDictionary;

    /// <summary>
    /// Cached by CanGetKrinklePosition and read later by WindAttack, so a wind attack uses the list
    /// from the latest eligibility check.
    /// </summary>
    List<GameObject> avalibleKrinkesList;
    Vector3[] krinklesPositions;

    #endregion

    #region Public Methods

    /// <summary>
    /// Looks the entry up by currentLifeRange on each read, while most code uses the reference
    /// cached in currentParameters.
    /// </summary>
    public Parameters CurrentParameters { get { return timeRanges[currentLifeRange]; } }

    public bool IsUnbalance { get { return isUnbalance; } set { isUnbalance = value; } }
    public bool IsKnockedback { get { return isKnockedback; } set { isKnockedback = value; } }

    public Vector3[] KrinklesPositions { get { return krinklesPositions; } }

    public float LastStingTime { get { return lastStingTime; } set { lastStingTime = value; } }

    public int QuakeLeavesAmount { get { return currentParameters.quakeSpawnLeavesNumber; } }
    public int RainSwampWaterAmount { get { return currentParameters.rainSpawnSwampWaterNumber; } }

    public float InvokeIdleChance { get { return currentParameters.invokeIdleChance; } }

    public float QuakeDamagePerUnity { get { return currentParameters.quakeDamagePerUnity; } }
    public int QuakeAmountByWave { get { return currentParameters.quakeAmountByWave; } }

    public Element CurrentWeakness { get { return currentWeakness; } }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Handles each hit reported by health. A hit of the weakness element shows the broken gem. A
    /// Spike hit unbalances the boss once the sting and stun cooldowns have passed. An Air hit
    /// while unbalanced knocks it back. Every hit adds to damageToStun. The unbalance and stun
    /// checks do nothing while the boss is already unbalanced or knocked back, or after time ran
    /// out.
    /// </summary>
    void OnDamage(Damage damage)
    {
        if (health.Dead)
            return;      

        if (damage.type == currentWeakness)
        {
            gemBroken.gameObject.SetActive(true);
        }

        if (damage.type == Element.Spike && lastStingTime >= currentParameters.stingMinTime && lastStunTime >= currentParameters.stunMinTime && !isKnockedback && !isUnbalance && !timeOver)
        {
            UnbalanceBegin();
        }

        if (damage.type == Element.Air && isUnbalance)
        {
            BossKnockback();
        }

        // A Spike hit that just unbalanced the boss still counts here, but the stun check below
        // then fails because isUnbalance is already set.
        damageToStun += damage.amount;

        if(lastStunTime >= currentParameters.stunMinTime && damageToStun >= currentParameters.damageAmountToStun && !isKnockedback && !isUnbalance && !timeOver)
        {
            GotStunned();
        }

        if (OnDamageTaken != null)
            OnDamageTaken(damage);

    }

    /// <summary>
    /// Freezes the HUD timer and removes spawned minions when the game finishes or unloads.
    /// </summary>
    void OnGameOver()
    {
        stopClock = true;
        KillAllMinions();
    }

    /// <summary>
    /// Adds the six attack and state behaviours to the base list so InitiateAttack, LostTrack and
    /// BossKnockback can switch them all off together, subscribes to health and game events, and
    /// starts on the first stage entry.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        behaviours.Add(behaviourWind);
        behaviours.Add(behaviourRain);
        behaviours.Add(behaviourQuake);
        behaviours.Add(behaviourSpitKlikles);
        behaviours.Add(behaviourUnbalance);
        behaviours.Add(behaviourStun);

        // Update does nothing until FinishedPresentation clears this flag.
        onPresentation = true;

        health.OnDamage += OnDamage;

        GameCycle.OnGameFinished += OnGameOver;
        GameCycle.OnGameUnloaded += OnGameOver;

        currentParameters = timeRanges[0];
      
        krinklesToSpawnAmount = currentParameters.type_1_amount + currentParameters.type_2_amount + currentParameters.type_3_amount;
        gemDictionary = gemList.ToDictionary(key => key.gemElement, val => val.gemMesh);
        foreach (GemByElement g in gemList)
        {
            gemMeshList.Add(g.gemMesh);
        }
        // Integer Random.Range excludes its upper bound, so the start index is 0 to 3 before
        // DrawWeakness adds its step.
        int index = UnityEngine.Random.Range(0, 4);
        DrawWeakness(index);
    }

    protected override void OnEnable()
    {
        // Unity runs Awake before OnEnable, so currentParameters is set. Starting here lets the
        // first Spike hit meet the sting cooldown at once, though lastStunTime still starts at
        // zero.
        lastStingTime = currentParameters.stingMinTime;

        RaltazoInput.Instance.OnBossPresentation = true;
        base.OnEnable();

        // nextLoopTime is rolled here only if the stage changes; otherwise the first roll comes
        // from the attack that FinishedPresentation starts.
        UpdateTimeRange();
    }

    protected override void OnDestroy()
    {
        // GameCycle events are reached through the type, so without these removals they would keep
        // calling into a destroyed boss.
        health.OnDamage -= OnDamage;

        GameCycle.OnGameFinished -= OnGameOver;
        GameCycle.OnGameUnloaded -= OnGameOver;

        base.OnDestroy();

        KillAllMinions();
    }

    void Update()
    {
        if (onPresentation)
            return;

        if (!timeOver)
        {
            gameCountDown += Time.deltaTime;
        }

        lastStingTime += Time.deltaTime;
        lastLoopTime += Time.deltaTime;
        lastStunTime += Time.deltaTime;
        lastWindTime += Time.deltaTime;
        lastRainTime += Time.deltaTime;
        lastQuakeTime += Time.deltaTime;
        lastSpitKrinklesTime += Time.deltaTime;
        lastSpitKrinklesWindTime += Time.deltaTime;
        lastChangeWeaknessTime += Time.deltaTime;
        lastUpdateTimeRange += Time.deltaTime;

        // Stage selection is checked about once per second rather than every frame.
        if(lastUpdateTimeRange >= 1)
        {
            UpdateTimeRange();
        }

        // CanDie sets timeOver, so this runs once.
        if (gameCountDown >= gameDuration && !timeOver)
        {
            CanDie();
        }

        if(lastChangeWeaknessTime > currentParameters.changeWeaknessTime)
        {
            // Passing the current weakness as the start index always yields a different one, since
            // DrawWeakness steps 1 to 3 places around 5.
            DrawWeakness((int)currentWeakness);
        }

        if (lastLoopTime > nextLoopTime)
        {
            // RandomAttack rerolls the interval even when no attack starts, so a blocked boss
            // retries after another random interval.
            RandomAttack();
        }

        if (!stopClock)
        {
            // After time over gameCountDown stops, so the timer holds its last fraction until
            // OnGameOver sets stopClock.
            SetHudTimer();
        }
    }

    #endregion

    #region Public Methods

    public override void DuringKnockBackAction()
    {
        base.DuringKnockBackAction();
        // Pushes the boss along negative z with knockbackStrength through externalForces.
        externalForces.KnockBackBoss(new Vector3(0, 0, -knockbackStrength));
    }

    /// <summary>
    /// Ends the intro by casting a plain spit attack first, then lets Update start its counters.
    /// </summary>
    public override void FinishedPresentation()
    {
        SpitKrinklesAttack(false);
        onPresentation = false;
    }

    /// <summary>
    /// Moves the weakness 1 to 3 steps forward around five element values, so it never repeats the
    /// given index: from 3 with a step of 3 the result is 6 % 5 = 1. Only the new gem stays
    /// enabled, the broken overlay is hidden, and the particle systems of both are rewound, with
    /// the new gem's restarted. gemDictionary needs an entry for every element from 0 to 4.
    /// </summary>
    void DrawWeakness(int index)
    {
        lastChangeWeaknessTime = 0;
        int weaknessGemSteps = UnityEngine.Random.Range(1, 4);
        index += weaknessGemSteps;
        index = index % 5;
        currentWeakness = (Element)index;
        gemMeshList.ForEach(g => g.enabled = false);

        gemDictionary[currentWeakness].enabled = true;
        gemBroken.gameObject.SetActive(false);

        ParticleSystem[] gemBrokenParticles = gemBroken.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in gemBrokenParticles)
        {
            ps.Stop();
            ps.time = 0;
        }

        ParticleSystem[] activeCrystalParticleSystem = gemDictionary[currentWeakness].gameObject.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem ps in activeCrystalParticleSystem)
        {
            ps.Stop();
            ps.time = 0;
            ps.Play();
        }

        SoundFXManager.Play("King_Jewel_Swap", false);
    }

    /// <summary>
    /// Shared start of every attack and state: rolls the next attack interval, then, unless dead,
    /// plays the attack sound and disables all behaviours so the caller can enable only its own.
    /// </summary>
    void InitiateAttack()
    {
        lastLoopTime = 0;
        nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);

        if (health.Dead)
            return;

        SoundFXManager.Play("King_Attack", false);

        behaviours.ForEach(b => b.enabled = false);
    }

    /// <summary>
    /// Builds two parallel lists. actions holds codes 0 quake, 1 rain, 2 wind, 3 spit, and 4 spit
    /// then wind. attackListChance holds running chance totals, so slot i of one matches slot i of
    /// the other. An attack joins if its chance is positive, its combo is below its max and its
    /// cooldown has passed; wind and the combo also need a minion at or beyond the boss's z. With
    /// only quake 10 and wind 30, a roll of 25 picks slot 1, wind.
    /// </summary>
    public void RandomAttack()
    {
        lastLoopTime = 0;
        nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);

        // The interval is already rerolled, so an unbalanced or knocked-back boss tries again
        // later.
        if (isUnbalance || isKnockedback)
            return;

        List<int> actions = new List<int>();
        List<int> attackListChance = new List<int>();

        if (currentParameters.quakeChance > 0 && currentParameters.quakeAmountByWave > 0 && quakeCombo < currentParameters.quakeMaxCombo && lastQuakeTime > currentParameters.quakeMinCastTime)
        {
            actions.Add(0);
            attackListChance = FillAttackListChance(attackListChance, currentParameters.quakeChance);
        }

        if (currentParameters.rainChance > 0 && rainCombo < currentParameters.rainMaxCombo && lastRainTime > currentParameters.rainMinCastTime)
        {
            actions.Add(1);
            attackListChance = FillAttackListChance(attackListChance, currentParameters.rainChance);
        }

        if (currentParameters.windChance > 0 && windCombo < currentParameters.windMaxCombo && lastWindTime > currentParameters.windMinCastTime && CanGetKrinklePosition())
        {
            actions.Add(2);
            attackListChance = FillAttackListChance(attackListChance, currentParameters.windChance);
        }

        if (currentParameters.spitKrikleChance > 0 && spitKrinklesCombo < currentParameters.spitKrikleMaxCombo && lastSpitKrinklesTime > currentParameters.spitKrikleMinCastTime && krinklesToSpawnAmount > 0)
        {
            actions.Add(3);
            attackListChance = FillAttackListChance(attackListChance, currentParameters.spitKrikleChance);
        }

        if(currentParameters.spitKrikleWindChance > 0 && lastSpitKrinklesWindTime > currentParameters.spitKrikleWindMinCastTime && CanGetKrinklePosition())
        {
            actions.Add(4);
            attackListChance = FillAttackListChance(attackListChance, currentParameters.spitKrikleWindChance);
        }

        // With nothing eligible no attack runs, and the interval rolled above decides the retry.
        if (actions.Count <= 0)
        {
            Debug.LogError("No Actions allowed!");
            return;
        }

        int attackIndex;

        attackIndex = AttackIndex(attackListChance);

        int finalActionIndex = actions[attackIndex];

        Debug.Log(finalActionIndex);

        switch (finalActionIndex)
        {
            case 0:
                QuakeAttack();
                break;
            case 1:
                RainAttack();
                break;
            case 2:
                WindAttack();
                break;
            case 3:
                SpitKrinklesAttack(false);
                break;
            case 4:
                SpitKrinklesAttack(true);
                break;
            default:
                break;
        }
    }

    List<int> FillAttackListChance(List<int> p_attackListChance, int p_chance)
    {
        // Each entry is the running total of the chances added so far, so that AttackIndex can
        // roll against the last entry.
        if (p_attackListChance.Count == 0)
        {
            p_attackListChance.Add(p_chance);
        }
        else
        {
            // The new entry is the last total plus the new chance: with chances 10, 20 and 30 the
            // list becomes 10, 30 and 60.
            int total = p_attackListChance[p_attackListChance.Count - 1];
            total += p_chance;
            p_attackListChance.Add(total);
        }
        return p_attackListChance;
    }

    int AttackIndex(List<int> p_attackListChance)
    {
        // Picks a roll in [0, total) and returns the first slot whose running total is above the
        // roll. With cumulative totals 10, 30 and 60, a roll of 10 returns slot 1, so each slot's
        // lower edge is inclusive.
        int chanceSelectedIndex = UnityEngine.Random.Range(0, p_attackListChance[p_attackListChance.Count - 1]);
        int slot = 0;
        for (int i = slot; i < p_attackListChance.Count; i++)
        {
            if (p_attackListChance[i] > chanceSelectedIndex)
            {
                slot = i;
                break;
            }
        }
        return slot;
    }

    /// <summary>
    /// True when a live minion of the current wave sits at or beyond the boss's z; stops at the
    /// first such minion.
    /// </summary>
    bool CanGetKrinklePosition()
    {
        bool value = false;

        avalibleKrinkesList = GameManager.LevelManager.CurrentWave.SpawnedKrinkles;

        if (avalibleKrinkesList.Count > 0)
        {

            foreach (GameObject krinkle in avalibleKrinkesList)
            {
                if (krinkle != null)
                {
                    if (krinkle.transform.position.z >= transform.position.z)
                    {
                        value = true;
                        break;
                    }
                }
            }
        }

        return value;
    }

    #endregion

    #region States

    /// <summary>
    /// Enters the state in which an Air hit leads to BossKnockback; nothing in this class clears
    /// isUnbalance, only the IsUnbalance setter can.
    /// </summary>
    void UnbalanceBegin()
    {
        isUnbalance = true;
        Debug.Log("[King] unbalanced");

        InitiateAttack();
        behaviourUnbalance.enabled = true;

        if (OnUnbalance != null)
            OnUnbalance();
    }

    /// <summary>
    /// Stun reuses isKnockedback, so no attack, unbalance or new stun starts until
    /// FinishBossKnockback clears it.
    /// </summary>
    void GotStunned()
    {
        isKnockedback = true;
        Debug.Log("[King] stunned");

        InitiateAttack();
        behaviourStun.enabled = true;

        if (OnStun != null)
            OnStun();
    }

    #endregion

    #region Attacks

    /// <summary>
    /// Each attack resets its own cooldown, clears the other combo counters and raises its own, so
    /// quakeMaxCombo limits quakes in a row.
    /// </summary>
    void QuakeAttack()
    {
        Debug.Log("[King] attack: quake");
        InitiateAttack();
        lastQuakeTime = 0;
        spitKrinklesCombo = 0;
        rainCombo = 0;
        windCombo = 0;
        quakeCombo += 1;
        behaviourQuake.enabled = true;

        if (OnQuakeAttack != null)
            OnQuakeAttack();
    }

    void RainAttack()
    {
        Debug.Log("[King] attack: rain");
        InitiateAttack();
        lastRainTime = 0;
        spitKrinklesCombo = 0;
        quakeCombo = 0;
        windCombo = 0;
        rainCombo += 1;
        behaviourRain.enabled = true;

        if (OnRainAttack != null)
            OnRainAttack();
    }

    /// <summary>
    /// Reads avalibleKrinkesList from the latest CanGetKrinklePosition call and stores, before
    /// enabling the wind behaviour, the positions of minions at or beyond the boss's z. WindCombo
    /// does not recheck, so this filter is then the only guard.
    /// </summary>
    void WindAttack()
    {
        Debug.Log("[King] attack: wind");
        InitiateAttack();
        lastWindTime = 0;
        spitKrinklesCombo = 0;
        quakeCombo = 0;
        rainCombo = 0;
        windCombo += 1;

        List<Vector3> krinklesPositionsList = new List<Vector3>();

        foreach (GameObject krinkle in avalibleKrinkesList)
        {
            if (krinkle != null)
            {
                if (krinkle.transform.position.z >= transform.position.z)
                {
                    krinklesPositionsList.Add(krinkle.transform.position);
                }
            }
        }

        krinklesPositions = krinklesPositionsList.ToArray();

        behaviourWind.enabled = true;

        if (OnWindAttack != null)
            OnWindAttack();
    }

    /// <summary>
    /// Called two seconds after a spit-then-wind combo through Invoke by name, so renaming it
    /// breaks that call.
    /// </summary>
    void WindCombo()
    {
        lastLoopTime = 0;
        nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);

        // The queued wind is dropped if the king was knocked back or unbalanced during the 2 s
        // delay.
        if (isKnockedback || isUnbalance)
            return;

        WindAttack();
    }

    /// <summary>
    /// With combo false this is a plain spit that counts toward spitKrikleMaxCombo; with combo true
    /// it uses the separate combo cooldown, clears the spit counter and queues WindCombo two
    /// seconds later. Both forms clear the other combo counters.
    /// </summary>
    void SpitKrinklesAttack(bool combo)
    {
        Debug.Log(combo ? "[King] attack: spit krinkles, then wind" : "[King] attack: spit krinkles");
        InitiateAttack();

        if (!combo)
        {
            lastSpitKrinklesTime = 0;
            spitKrinklesCombo += 1;
        }
        else
        {
            lastSpitKrinklesWindTime = 0;
            spitKrinklesCombo = 0;
            Invoke("WindCombo", 2);
        }

        quakeCombo = 0;
        rainCombo = 0;
        windCombo = 0;
        behaviourSpitKlikles.enabled = true;

        if (OnSpitKrinklesAttack != null)
            OnSpitKrinklesAttack();
    }

    #endregion

    #region Timer

    void SetHudTimer()
    {
        // Passes the elapsed fraction: 60 s of a 120 s game gives 0.5.
        UIKingTimer.Instance.TimerAnimation(gameCountDown / gameDuration);
    }

    /// <summary>
    /// Marks time over, fills the HUD timer and deals damage equal to life minus finalLifeAmount.
    /// timeOver is set first so this hit cannot start unbalance or stun in OnDamage.
    /// </summary>
    void CanDie()
    {
        timeOver = true;
        Debug.Log("[King] time over");

        UIKingTimer.Instance.TimerAnimation(1);

        health.TakeDamage(new Damage(Element.None, health.Life - finalLifeAmount, true), true);
    }

    #endregion

    #region Behaviour

    /// <summary>
    /// Turns every behaviour off, then, unless dead, resumes either the castle attack or walking
    /// depending on insideAttackArea.
    /// </summary>
    public override void LostTrack()
    {
        behaviours.ForEach(b => b.enabled = false);

        if (health.Dead)
            return;

        behaviourOnCastleAttack.enabled = insideAttackArea;
        behaviourOnWalk.enabled = !insideAttackArea;
    }

    #endregion

    #region Knockback

    public void BossKnockback()
    {
        if (health.Dead)
            return;

        isKnockedback = true;
        Debug.Log("[King] knocked back");
        // A negative loop timer delays the next random attack by knockbackDuration: with 3 and a
        // nextLoopTime of 5, Update attacks after 8 s, unless FinishBossKnockback resets the timer
        // first.
        lastLoopTime = -currentParameters.knockbackDuration;

        behaviours.ForEach(b => b.enabled = false);
        behaviourBossKnockback.enabled = true;

        if (OnKnockbackBegin != null)
            OnKnockbackBegin(CurrentParameters.knockbackDuration);
    }

    /// <summary>
    /// Clears the knockback or stun state and restarts both stun counters, so damage builds up from
    /// zero again and stunMinTime counts from here; then rolls a new interval and resumes walking
    /// or the castle attack.
    /// </summary>
    public override void FinishBossKnockback()
    {
        isKnockedback = false;
        damageToStun = 0;
        lastStunTime = 0;

        base.FinishBossKnockback();

        InitiateAttack();
        LostTrack();
    }

    #endregion

    protected override void OnDeath(Damage damage)
    {
        base.OnDeath(damage);
    }
    
    /// <summary>
    /// Converts elapsed time to a truncated whole percentage and selects the entry whose inclusive
    /// window contains it: 45 s of 120 s gives 37. A stage change rerolls nextLoopTime without
    /// resetting lastLoopTime. If no window matches, the current stage is kept.
    /// </summary>
    void UpdateTimeRange()
    {
        lastUpdateTimeRange = 0;

        int t = (int)(gameCountDown / gameDuration * 100);
        
        for (int i = 0; i < timeRanges.Count; i++)
        {
            
            if (t >= timeRanges[i].timeRangeMin && t <= timeRanges[i].timeRangeMax)
            {
                //no change
                if (i == currentLifeRange)
                    break;
                
                currentLifeRange = i;
                currentParameters = CurrentParameters;
                nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);
            }
        }

        // Recomputed on every call so RandomAttack's spit check follows the current stage.
        krinklesToSpawnAmount = currentParameters.type_1_amount + currentParameters.type_2_amount + currentParameters.type_3_amount;
    }
    
    /// <summary>
    /// Returns the three spawn counts and, through listType, the three types in the same order, so
    /// index i of one pairs with index i of the other.
    /// </summary>
    public List<int> GetKrinklesAmount(ref List<SpitKrinkleType> listType)
    {
        List<int> amountList = new List<int>();
        List<SpitKrinkleType> typeList = new List<SpitKrinkleType>();

        amountList.Add(currentParameters.type_1_amount);
        amountList.Add(currentParameters.type_2_amount);
        amountList.Add(currentParameters.type_3_amount);

        typeList.Add(currentParameters.type_1);
        typeList.Add(currentParameters.type_2);
        typeList.Add(currentParameters.type_3);

        listType = typeList;

        return amountList;
    }

    public void AddChildOnList(GameObject krinkle)
    {
        spawnedMinions.Add(krinkle);
    }

    /// <summary>
    /// Destroyed Unity objects test as false, so entries already gone are skipped; the list is then
    /// replaced, dropping every reference.
    /// </summary>
    public void KillAllMinions()
    {
        if (spawnedMinions == null)
            return;

        foreach (GameObject krinkle in spawnedMinions)
        {
            if (krinkle)
            {
                Destroy(krinkle);
            }
        }
        spawnedMinions = new List<GameObject>();
    }

    /// <summary>
    /// Disables every behaviour without resuming any, unlike LostTrack.
    /// </summary>
    public void ForceBehavioursOff()
    {
        behaviours.ForEach(b => b.enabled = false);
    }
}
