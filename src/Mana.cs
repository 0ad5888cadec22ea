/*
 * Keeps one element's mana as a share from 0 to 1, refilling it while the component is enabled.
 * Any drop below full re-enables the component, and Update disables it once the pool is full.
 * SkillManager hears of cooldown start, progress and finish. Crossing the cast cost in either
 * direction toggles the near-broken-ring warning.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Spell))]
public class Mana : MonoBehaviour
{
    public static Action<Element, float> OnManaUpdated;
    public float refillRatePerSec = 0.1f;
    public float manaCostPerMeter;
    public bool initEmpty = false;
    public bool initNotBroken = false;

    Element element;
    bool isNearBreakRing = false;
    ManaSpell mySpell;
    private float manaCost;
    private bool fastRefillOn;

    float currentMana;
    public float CurrentMana
    {
        get { return currentMana; }
        private set {
            // The warning is sent only when the state changes, so repeated writes on the same side
            // of manaCost send nothing.
            currentMana = Mathf.Clamp01(value);

            if (isNearBreakRing && (currentMana >= manaCost))
            {
                isNearBreakRing = false;
                SkillManager.NearBrokenRing(element, false);
            }
            else if (!isNearBreakRing && (currentMana < manaCost))
            {
                isNearBreakRing = true;
                SkillManager.NearBrokenRing(element, true);
            }




            if (currentMana < 1)
                enabled = true;
            else if (currentMana >= 1)
                SkillManager.CooldownFinished(element);
        }
    }

    public Element Element
    {
        get { return element; }
        set { element = value; }
    }
    public float ManaCost
    {
        get { return manaCost; }
        set { manaCost = value; }
    }
    public float ManaCostPerMeter
    {
        get { return manaCostPerMeter; }
        set { manaCostPerMeter = value; }
    }

    public ManaSpell Spell
    {
        get { return mySpell; }
        set { mySpell = value; }
    }

    void Awake()
    {
        // These are static events, so OnDestroy must unsubscribe or they keep calling a destroyed
        // object.
        UIHudNew.OnHudOpened += OnHudOpened;
        TutorialManager.OnTutorialBegin += OnTutorialBegin;

        isNearBreakRing = false;
        fastRefillOn = false;
    }
    void OnDestroy()
    {
        UIHudNew.OnHudOpened -= OnHudOpened;
        TutorialManager.OnTutorialBegin -= OnTutorialBegin;
    }
    void OnEnable()
    {
    }

    void OnDisable()
    {

    }

    void Update()
    {
        if (LockInteraction.LockManaRegen)
            return;

        if (GameCycle.paused)
            return;

        if(fastRefillOn == true)
        {
            // Fast refill adds 4 per second and fills an empty pool in 0.25 s. At the default rate
            // of 0.1 that takes 10 s.
            CurrentMana += Time.deltaTime * 4.0f;
        }
        else
        {
            CurrentMana += Time.deltaTime * refillRatePerSec;
        }

        if (CurrentMana >= 1)
        {
            enabled = false;
            fastRefillOn = false;
            return;
        }

        SkillManager.CooldownUpdated(element, CurrentMana);
    }

    public void SpendMana(float amountToSpend)
    {
        // Zero or negative amounts change nothing and send no events.
        if (amountToSpend <= 0)
            return;

        SkillManager.CooldownInit(element);

        CurrentMana -= amountToSpend;

        SkillManager.CooldownUpdated(element, CurrentMana);
    }
    public void FastRefill()
    {
        fastRefillOn = true;
    }

    void OnHudOpened()
    {
        if (initEmpty)
        {
            SpendMana(1f);
        }
        else if(initNotBroken)
        {
            // These writes go to the field directly and skip the setter's warning, cooldown and
            // enable logic.
            currentMana = 1f;
            SpendMana(0f);
            enabled = true;
        }
        else
        {
            currentMana = 1f;
            SpendMana(0f);
        }
      

    }

    void OnTutorialBegin()
    {
        if (TutorialManager.CurrentTutorial is TutorialBrokenRing == false)
        {
            // Refills for every tutorial except the broken-ring one, again bypassing the setter.
            currentMana = 1f;
        }
    }
}
