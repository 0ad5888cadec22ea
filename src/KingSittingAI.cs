/*
 * Drives a seated boss that picks quake, rain or wind attacks by a weighted random draw at random
 * intervals, using one Parameters entry chosen by name in Awake. Update advances the per-attack
 * cooldowns and calls RandomAttack when the loop timer passes nextLoopTime. The chosen attack
 * resets combo counters, raises its event and calls Environment. Quakes spawn a centred row of
 * prefabs after quakeTimer seconds, and each spawned quake reports back through QuakeDestroyed. A
 * game finish or unload stops further attacks and destroys spawned quakes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class KingSittingAI : MonoBehaviour
{
    public event Action OnDrawIdle;

    public event Action OnQuakeAttack;

    public event Action OnRainAttack;

    public event Action<Vector3> OnWindAttack;

    /// <summary>
    /// One named stage setup; behaviorName selects which entry UpdateStageRange uses.
    /// </summary>
    [Serializable]
    public class Parameters
    {
        public string name;

        public float loopTimeMin;
        public float loopTimeMax;

        public int quakeChance;
        public int quakeMaxCombo;
        public float quakeMinCastTime;
        public float quakeDamageOnCastle;
        public int quakeAmount;
        public int quakeSpawnLeavesNumber;

        public int rainChance;
        public int rainMaxCombo;
        public float rainMinCastTime;

        public int rainSpawnSwampWaterNumber;

        public int windChance;
        public int windMaxCombo;
        public float windMinCastTime;
    }

    /// <summary>
    /// Spacing along x between neighbouring quakes of one attack.
    /// </summary>
    public float width = 1.25f;
    public string behaviorName;
    public List<Parameters> stageBehaviorRanges;

    /// <summary>
    /// Only x is overwritten on each wind attack, with the target minion's x; y and z keep their
    /// inspector values.
    /// </summary>
    public Vector3 windRelativePosition;

    public GameObject quakePrefab;
    /// <summary>
    /// Delay in seconds between a quake attack and the spawning of its quake objects.
    /// </summary>
    public float quakeTimer;

    List<GameObject> quakes = new List<GameObject>();

    List<GameObject> avalibleKrinkesList;

    Parameters currentParameters;

    Vector3 pivot;

    float nextLoopTime = 1000;
    float lastLoopTime, lastQuakeTime, lastRainTime, lastWindTime;

    bool gameFinished;
    bool onPresentation;

    int quakeCombo, rainCombo, windCombo;

    #region Unity Methods

    /// <summary>
    /// Chooses the stage entry before rolling the first interval, since the roll reads
    /// currentParameters. On the wave whose ID is 41 the boss starts in presentation mode, and
    /// Update waits for FinishedPresentation.
    /// </summary>
    private void Awake()
    {
        UpdateStageRange();
        lastLoopTime = 0;
        nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);

        GameCycle.OnGameFinished += OnGameFinished;
        GameCycle.OnGameUnloaded += OnGameFinished;

        if ((GameManager.LevelManager.CurrentWave != null) && (GameManager.LevelManager.CurrentWave.ID == 41))
        {
            onPresentation = true;
        }
    }

    private void OnDisable()
    {
        // Removes the handlers on the static GameCycle events that Awake added.
        GameCycle.OnGameFinished -= OnGameFinished;
        GameCycle.OnGameUnloaded -= OnGameFinished;
    }

    void Update()
    {
        if (onPresentation)
            return;

        lastQuakeTime += Time.deltaTime;
        lastRainTime += Time.deltaTime;
        lastWindTime += Time.deltaTime;
        lastLoopTime += Time.deltaTime;

        // RandomAttack rerolls the interval even when the game is finished or nothing is eligible.
        if (lastLoopTime > nextLoopTime)
        {
            RandomAttack();
        }
    }

    #endregion

    /// <summary>
    /// Cancels a pending quake spawn and destroys quakes already spawned; later RandomAttack calls
    /// return early.
    /// </summary>
    void OnGameFinished()
    {
        gameFinished = true;
        CancelInvoke("DrawQuakePivotPosition");

        if (quakes != null && quakes.Count > 0)
        {
            foreach (GameObject quake in quakes)
                Destroy(quake);
        }
    }
    
    /// <summary>
    /// The same weighted draw as the standing king, with codes 0 quake, 1 rain and 2 wind; when
    /// nothing is eligible it fires OnDrawIdle instead of attacking.
    /// </summary>
    public void RandomAttack()
    {
        lastLoopTime = 0;
        nextLoopTime = UnityEngine.Random.Range(currentParameters.loopTimeMin, currentParameters.loopTimeMax);

        if (gameFinished)
            return;
        
        List<int> actions = new List<int>();
        List<int> attackListChance = new List<int>();

        if (currentParameters.quakeChance > 0 && quakeCombo < currentParameters.quakeMaxCombo && lastQuakeTime > currentParameters.quakeMinCastTime)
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

        if (actions.Count <= 0)
        {
            if (OnDrawIdle != null)
                OnDrawIdle();

            Debug.Log("No Actions allowed!");
        }
        else
        {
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
                default:
                    break;
            }
        }
    }

    List<int> FillAttackListChance(List<int> p_attackListChance, int p_chance)
    {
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

    /// <summary>
    /// The roll runs from 0 up to but not including the last total, and slot i covers rolls from
    /// the previous total up to its own total minus one: with totals 15 and 40 a roll of 15 picks
    /// slot 1.
    /// </summary>
    int AttackIndex(List<int> p_attackListChance)
    {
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
    /// Picks the entry whose name equals behaviorName, else falls back to the first. An empty list
    /// gets a Default entry with 3600 s loop times and zero chances, so the boss draws once an hour
    /// and finds no attack eligible.
    /// </summary>
    void UpdateStageRange()
    {
        bool hasFindBehavior = false;

        if (stageBehaviorRanges.Count <= 0)
        {
            stageBehaviorRanges.Add(new Parameters());
            stageBehaviorRanges[0].name = "Default";
            stageBehaviorRanges[0].loopTimeMin = 3600;
            stageBehaviorRanges[0].loopTimeMax = 3600;
        }

        foreach (Parameters parameters in stageBehaviorRanges)
        {
            if (behaviorName == parameters.name)
            {
                currentParameters = parameters;
                hasFindBehavior = true;
                break;
            }
        }

        if (!hasFindBehavior)
        {
            Debug.LogError("Stage behavior not found!" +"\nYour behavior will be the " + stageBehaviorRanges[0].name + " behavior.");
            currentParameters = stageBehaviorRanges[0];
        }
        else
        {
            Debug.Log("Stage behavior " + currentParameters.name + " selected.");
        }
    }

    bool CanGetKrinklePosition()
    {
        bool value = false;

        avalibleKrinkesList = GameManager.LevelManager.CurrentWave.SpawnedKrinkles;

        // Unlike the standing king, any live spawned minion counts here, whatever its z position.
        if (avalibleKrinkesList.Exists(k => k != null))
        {
            value = true;
        }

        return value;
    }

    #region Attacks

    /// <summary>
    /// Centres a row of quakeAmount quakes, width apart, on a random x in [-2, 2] at a fixed z.
    /// With 3 quakes and a width of 1.25, sumPos is 1.25 × (1.5 − 0.5) = 1.25, so a centre of 0
    /// gives x of −1.25, 0 and 1.25.
    /// </summary>
    void DrawQuakePivotPosition()
    {
        pivot = transform.position;
        pivot.z = -29;

        float randomPos = UnityEngine.Random.Range(-2f, 2f);
        pivot.x = randomPos;
        float sumPos = 0;

        if (currentParameters.quakeAmount > 1)
        {
            sumPos = width * ((currentParameters.quakeAmount * 0.5f) - 0.5f);
        }

        pivot.x -= sumPos;

        for (int i = 0; i < currentParameters.quakeAmount; i++)
        {
            GameObject q = Instantiate(quakePrefab, pivot, quakePrefab.transform.localRotation) as GameObject;
            // Each quake gets the stage's castle damage and a reference to this boss.
            q.GetComponent<KingEarthquakeUnity>().damageOnCastle = currentParameters.quakeDamageOnCastle;
            q.GetComponent<KingEarthquakeUnity>().kingSitting = this;
            pivot.x += width;
            quakes.Add(q);
        }
    }

    /// <summary>
    /// Stops vibration only once the last tracked quake is removed.
    /// </summary>
    public void QuakeDestroyed(GameObject obj)
    {
        quakes.Remove(obj);

        if (quakes.Count == 0)
        {
            //Stop the vibration
            Vibration.VibrateOff();
        }
    }

    void QuakeAttack()
    {
        Debug.Log("[Seated King] attack: quake");
        lastQuakeTime = 0;
        rainCombo = 0;
        windCombo = 0;
        quakeCombo += 1;

        if (OnQuakeAttack != null)
            OnQuakeAttack();

        // The prefabs appear quakeTimer seconds later through Invoke by name, while the
        // environment earthquake is cast at once with the leaves count.
        Invoke("DrawQuakePivotPosition", quakeTimer);

        Environment.CastEarthquake(currentParameters.quakeSpawnLeavesNumber);
    }

    void RainAttack()
    {
        Debug.Log("[Seated King] attack: rain");
        lastRainTime = 0;
        quakeCombo = 0;
        windCombo = 0;
        rainCombo += 1;

        if (OnRainAttack != null)
            OnRainAttack();

        Environment.CastRain(currentParameters.rainSpawnSwampWaterNumber);
    }

    /// <summary>
    /// Uses the list cached by CanGetKrinklePosition in the same RandomAttack call, and sends
    /// OnWindAttack with the chosen minion's x.
    /// </summary>
    void WindAttack()
    {
        Debug.Log("[Seated King] attack: wind");
        lastWindTime = 0;
        quakeCombo = 0;
        rainCombo = 0;
        windCombo += 1;

        Environment.CastTornado();

        GameObject[] krinkles = avalibleKrinkesList.ToArray();
        bool searching = true;

        int randomKrinkle = 0;

        // Rolls again until a non-null minion is found; CanGetKrinklePosition made sure there is
        // one.
        do
        {
            // The loop rerolls until it hits a non-null entry; the eligibility check made sure one
            // exists.
            randomKrinkle = UnityEngine.Random.Range(0, avalibleKrinkesList.Count);
            if(krinkles[randomKrinkle] != null)
            {
                searching = false;
            }
        } while (searching);

        windRelativePosition.x = krinkles[randomKrinkle].transform.position.x;

        if (OnWindAttack != null)
            OnWindAttack(windRelativePosition);
    }

    #endregion

    /// <summary>
    /// Clears the presentation flag so Update starts counting and drawing attacks.
    /// </summary>
    public void FinishedPresentation()
    {
        onPresentation = false;
    }
}
