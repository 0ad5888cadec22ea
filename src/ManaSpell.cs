using UnityEngine;

[RequireComponent(typeof(Mana))]
public class ManaSpell : Spell
{
    public class SpellUpgrade
    {
        public float damage = 0;
        public float shots = 0;
        public float manaRegen = 0;
        public float destroyTime = 0;
        public float brokenRingTime = 0;
        public int workshopDamage = 0;
        public int workshopArea = 0;
        public int workshopManaRegen = 0;
        public int workshopManaPool = 0;
        public int workshopDuration = 0;
    }

    public GameObject lowManaPrefab;
    public float regenDelay = 1;
    protected float waitTime;
    protected Mana mana;
    protected bool regenDelayOn;
    protected bool isRingBroken = false;

    protected virtual float BrokenRingTime { get { return 7; } }

    public bool IsRingBroken
    {
        get { return isRingBroken; }
        set { isRingBroken = value; }
    }

    public Mana MyMana
    {
        get { return mana; }
    }

    protected override void Awake()
    {
        mana = GetComponent<Mana>();
        mana.Element = spellType;
        mana.Spell = this;

        regenDelayOn = false;
        isRingBroken = false;

        base.Awake();
    }

    protected virtual void OnDisable()
    {
        mana.enabled = false;
    }

    public virtual void Charge(float percentage)
    {
        mana.SpendMana(percentage);
    }

    protected override void OnGameInit()
    {
        base.OnGameInit();

        isRingBroken = false;
    }

    protected void StartRegenDelay()
    {
        waitTime = 0;
        mana.enabled = false;
        regenDelayOn = true;
    }

    protected void SpendMana(float amount)
    {
        if (SkillManager.UnderRageEffect)
            return;

        // A full payment starts the regen delay and pauses refill.
        if (mana.CurrentMana >= amount)
        {
            mana.SpendMana(amount);

            StartRegenDelay();
        }
        else if (isRingBroken == false)
        {
            mana.SpendMana(mana.CurrentMana);
            mana.enabled = false;
            isRingBroken = true;

            waitTime = 0;
            mana.enabled = false;



            SkillManager.BeginBrokenRing(spellType);
        }
        else
        {
            Debug.LogError("Error: " + spellType + " spell should be disabled!");
        }
    }

    protected bool CanCast(float costPercent)
    {
        // While the ring is intact a cast is allowed even with too little mana, which leads to the
        // broken-ring branch of SpendMana.
        return (mana.CurrentMana >= costPercent || isRingBroken == false) && !disabledByMoon;
    }

    protected void UpdateManaAttributes(float manaRegen, float costPerMeter = 0)
    {
        mana.ManaCostPerMeter = costPerMeter;
        mana.refillRatePerSec = manaRegen;
    }
}
