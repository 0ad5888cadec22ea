using System.Collections;
using System.Collections.Generic;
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
        UpdateAttributes();
    }

    protected virtual void OnDisable()
    {
        mana.enabled = false;
    }

    /// <summary>
    /// Refills the pool by a share (1 = full, as the rage power-up gives), quickly rather than at
    /// once; it also ends a pending regen delay.
    /// </summary>
    public virtual void Charge(float percentage)
    {
        if (percentage <= 0 || mana == null) return;

        regenDelayOn = false;
        if (percentage >= 1)
        {
            chargeTarget = -1;
            UpdateAttributes();
            mana.FastRefill();
        }
        else
        {
            chargeTarget = Mathf.Min(1f, mana.CurrentMana + percentage);
            mana.refillRatePerSec = 4f;
        }
        mana.enabled = true;
    }

    protected override void OnGameInit()
    {
        ResetSpellState();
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

    // ---- Shared by the five mana spells: upgrades and level, ring and regen, cast checks, reset ----

    /// <summary>An object the spell removes after a while (low-mana marks, explosions, strip pieces).</summary>
    protected class Timed
    {
        public GameObject go;
        public float timeLeft;
    }

    protected readonly List<Timed> timed = new List<Timed>();
    /// <summary>Mana at which a partial Charge ends its fast refill (-1: none pending).</summary>
    protected float chargeTarget = -1;
    readonly SpellUpgrade fallbackUpgrade = new SpellUpgrade { shots = 1, manaRegen = 0.1f };

    /// <summary>The spell's upgrade table, one entry per workshop level (its `upgrades` list).</summary>
    protected virtual IList Upgrades { get { return null; } }

    /// <summary>The stats used while the upgrade table is empty.</summary>
    protected virtual SpellUpgrade DefaultUpgrade { get { return fallbackUpgrade; } }

    protected SpellUpgrade CurrentUpgrade { get { return UpgradeAt(Level); } }

    protected SpellUpgrade NextUpgrade { get { return UpgradeAt(Level + 1); } }

    SpellUpgrade UpgradeAt(int index)
    {
        IList list = Upgrades;
        if (list == null || list.Count == 0) return DefaultUpgrade;
        return (SpellUpgrade)list[Mathf.Clamp(index, 0, list.Count - 1)];
    }

    /// <summary>
    /// The workshop level, kept in the save (level_bolt, level_fire, level_mud, level_wind,
    /// level_ice) and clamped to the upgrades table.
    /// </summary>
    public override int Level
    {
        get
        {
            int saved = SavedLevel;
            if (saved >= 0 && saved != level)
            {
                level = saved;
                UpdateAttributes();
            }
            IList list = Upgrades;
            if (list == null || list.Count == 0) return 0;
            return Mathf.Clamp(level, 0, list.Count - 1);
        }
        set
        {
            level = value;
            SavedLevel = value;
            UpdateAttributes();
        }
    }

    int SavedLevel
    {
        get
        {
            SaveDataVita.WorkshopUpgradeInfoT info = WorkshopInfo;
            if (info == null) return -1;
            switch (spellType)
            {
                case Element.Energy: return info.level_bolt;
                case Element.Fire: return info.level_fire;
                case Element.Earth: return info.level_mud;
                case Element.Air: return info.level_wind;
                case Element.Water: return info.level_ice;
                default: return -1;
            }
        }
        set
        {
            SaveDataVita.WorkshopUpgradeInfoT info = WorkshopInfo;
            if (info == null) return;
            switch (spellType)
            {
                case Element.Energy: info.level_bolt = value; break;
                case Element.Fire: info.level_fire = value; break;
                case Element.Earth: info.level_mud = value; break;
                case Element.Air: info.level_wind = value; break;
                case Element.Water: info.level_ice = value; break;
            }
        }
    }

    static SaveDataVita.WorkshopUpgradeInfoT WorkshopInfo
    {
        get
        {
            SaveDataVita.SaveDataT data = SaveGameVita.Data;
            return data == null ? null : data.workshopUpgradeInfo;
        }
    }

    protected Damage SpellDamage { get { return new Damage(spellType, CurrentUpgrade.damage, false); } }
    protected float Duration { get { return CurrentUpgrade.destroyTime; } }
    /// <summary>Share of the pool one cast costs: a full pool holds 'shots' casts.</summary>
    protected float ManaCost { get { return 1f / Mathf.Max(1f, CurrentUpgrade.shots); } }
    /// <summary>Cost of a metre, for the spells paid by length.</summary>
    protected virtual float ManaCostPerMeter { get { return 0; } }
    /// <summary>Seconds a broken ring takes to mend: the upgrade's, else BrokenRingTime.</summary>
    protected float RingMendTime { get { return CurrentUpgrade.brokenRingTime > 0 ? CurrentUpgrade.brokenRingTime : BrokenRingTime; } }

    public int WorkshopDamage { get { return CurrentUpgrade.workshopDamage; } }
    public int WorkshopArea { get { return CurrentUpgrade.workshopArea; } }
    public int WorkshopManaRegen { get { return CurrentUpgrade.workshopManaRegen; } }
    public int WorkshopManaPool { get { return CurrentUpgrade.workshopManaPool; } }
    public int WorkshopDuration { get { return CurrentUpgrade.workshopDuration; } }
    public int NextWorkshopDamage { get { return NextUpgrade.workshopDamage; } }
    public int NextWorkshopArea { get { return NextUpgrade.workshopArea; } }
    public int NextWorkshopManaRegen { get { return NextUpgrade.workshopManaRegen; } }
    public int NextWorkshopManaPool { get { return NextUpgrade.workshopManaPool; } }
    public int NextWorkshopDuration { get { return NextUpgrade.workshopDuration; } }

    /// <summary>Gives the Mana ring the current upgrade's regen and costs.</summary>
    protected void UpdateAttributes()
    {
        if (mana == null) return;
        UpdateManaAttributes(CurrentUpgrade.manaRegen, ManaCostPerMeter);
        mana.ManaCost = ManaCost;
    }

    /// <summary>
    /// New game: the spell's objects removed, regen delay and broken ring cleared, pool refilled.
    /// Called at game init and by ResetObject (its "ResetSpellState" message).
    /// </summary>
    protected virtual void ResetSpellState()
    {
        foreach (Timed t in timed) if (t.go != null) Spawner.Destroy(t.go);
        timed.Clear();

        if (isRingBroken)
        {
            isRingBroken = false;
            SkillManager.FinishBrokenRing(spellType);
        }
        regenDelayOn = false;
        waitTime = 0;
        chargeTarget = -1;
        UpdateAttributes();
        if (mana != null)
        {
            mana.enabled = true;
            // A ring meant to start empty is left to the HUD, which empties it when it opens.
            if (!mana.initEmpty) mana.FastRefill();
        }
    }

    /// <summary>
    /// Each frame out of pause: the broken ring mends after RingMendTime, the regen delay ends
    /// after regenDelay (refill starts again), a partial Charge stops at its target; then the
    /// spell's own UpdateSpell, then the timed objects expire.
    /// </summary>
    protected virtual void Update()
    {
        if (GameCycle.paused) return;
        float dt = Time.deltaTime;

        if (isRingBroken)
        {
            waitTime += dt;
            if (waitTime >= RingMendTime)
            {
                isRingBroken = false;
                regenDelayOn = false;
                waitTime = 0;
                mana.enabled = true;
                SkillManager.FinishBrokenRing(spellType);
            }
        }
        else if (regenDelayOn)
        {
            waitTime += dt;
            if (waitTime >= regenDelay)
            {
                regenDelayOn = false;
                mana.enabled = true;
            }
        }

        if (chargeTarget >= 0 && mana.CurrentMana >= chargeTarget)
        {
            chargeTarget = -1;
            UpdateAttributes();
        }

        UpdateSpell(dt);

        for (int i = timed.Count - 1; i >= 0; i--)
        {
            Timed t = timed[i];
            t.timeLeft -= dt;
            if (t.timeLeft <= 0 || t.go == null)
            {
                timed.RemoveAt(i);
                if (t.go != null) Spawner.Destroy(t.go);
            }
        }
    }

    /// <summary>The spell's own per-frame work (out of pause).</summary>
    protected virtual void UpdateSpell(float dt)
    {
    }

    /// <summary>
    /// The checks before a cast: the spell is enabled for the stage, not locked (unless forced) and
    /// the game not paused; then TrySpellCast is raised.
    /// </summary>
    protected bool MayCast(bool forced)
    {
        if (!enabled) return false;
        if (!forced && LockInteraction.LockedSpell(spellType)) return false;
        if (GameCycle.paused) return false;

        SkillManager.TrySpellCast(this);
        return true;
    }

    /// <summary>
    /// Pays a cast of cost when CanCast allows it (overspending breaks the ring); refused, the
    /// low-mana mark shows at point for a second (not when the moon hides the spell).
    /// </summary>
    protected bool Pay(float cost, Vector3 point)
    {
        if (!CanCast(cost))
        {
            if (!disabledByMoon) Keep(SpawnActive(lowManaPrefab, point), 1f);
            return false;
        }
        SpendMana(cost);
        return true;
    }

    /// <summary>Logs and reports a cast.</summary>
    protected void Casted(Vector3 point)
    {
        Debug.Log("Cast " + spellType + " at " + point + ", mana " + mana.CurrentMana.ToString("0.00") + (isRingBroken ? " (ring broken)" : ""));
        SkillManager.SpellCast(this);
    }

    /// <summary>An active copy of prefab at position (null without a prefab).</summary>
    protected static GameObject SpawnActive(GameObject prefab, Vector3 position)
    {
        if (prefab == null) return null;
        GameObject go = Spawner.Spawn(prefab, position, prefab.transform.rotation);
        if (!go.activeSelf) go.SetActive(true);
        return go;
    }

    /// <summary>Removes go after time seconds (or at reset).</summary>
    protected GameObject Keep(GameObject go, float time)
    {
        if (go != null) timed.Add(new Timed { go = go, timeLeft = time });
        return go;
    }

    /// <summary>
    /// Spawns one hit area of the spell at position: its trigger collider sized to width x depth
    /// on the ground (a sphere to radius width/2; no collider: the object is scaled), its Attack
    /// given the spell's damage. Sized before the next physics step, when it first meets enemies.
    /// </summary>
    protected GameObject SpawnArea(GameObject prefab, Vector3 position, float width, float depth)
    {
        if (prefab == null) return null;
        GameObject go = Spawner.Spawn(prefab, position, prefab.transform.rotation);

        Vector3 scale = go.transform.lossyScale;
        float sx = Mathf.Max(0.0001f, Mathf.Abs(scale.x));
        float sz = Mathf.Max(0.0001f, Mathf.Abs(scale.z));
        SphereCollider sphere = go.GetComponent<SphereCollider>();
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (sphere != null)
        {
            sphere.isTrigger = true;
            sphere.radius = width * 0.5f / sx;
        }
        else if (box != null)
        {
            box.isTrigger = true;
            box.size = new Vector3(width / sx, box.size.y, depth / sz);
        }
        else
        {
            go.transform.localScale = new Vector3(width, go.transform.localScale.y, depth);
        }

        Attack attack = go.GetComponent<Attack>();
        if (attack != null) attack.Dmg = SpellDamage;

        if (!go.activeSelf) go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The span a sideways swipe covers: along x from from.x towards to.x, between minLength and
    /// maxLength long, on the row halfway between the two points.
    /// </summary>
    protected static void SwipeSpan(Vector3 from, Vector3 to, float minLength, float maxLength, out float left, out float right, out float z)
    {
        float dx = to.x - from.x;
        float dir = dx >= 0 ? 1f : -1f;
        float length = Mathf.Clamp(Mathf.Abs(dx), minLength, maxLength);
        z = (from.z + to.z) * 0.5f;
        left = Mathf.Min(from.x, from.x + dir * length);
        right = Mathf.Max(from.x, from.x + dir * length);
    }

    /// <summary>
    /// Lays a strip of prefab pieces along x from left to right on row z, depth deep, less the
    /// anti-magic areas that block this element (anti-fire for fire, else anti-earth); each piece
    /// lasts Duration.
    /// </summary>
    protected List<GameObject> SpawnStrip(GameObject prefab, float left, float right, float y, float z, float depth)
    {
        List<GameObject> pieces = new List<GameObject>();
        foreach (Range piece in Range.subtract_reverse(new List<Range> { new Range(left, right) }, AntiMagicRanges(z)))
        {
            if (piece.x2 - piece.x1 <= 0.0001f) continue;
            GameObject go = Keep(SpawnArea(prefab, new Vector3((piece.x1 + piece.x2) * 0.5f, y, z), piece.x2 - piece.x1, depth), Duration);
            if (go != null) pieces.Add(go);
        }
        return pieces;
    }

    /// <summary>
    /// Casts a strip swiped from from to to (see SwipeSpan), paid by the metre, and lays its pieces
    /// (see SpawnStrip); null when the cast is refused. leftEnd and rightEnd are the strip's ends.
    /// </summary>
    protected List<GameObject> CastStrip(GameObject prefab, Vector3 from, Vector3 to, float minLength, float maxLength, float depth, out Vector3 leftEnd, out Vector3 rightEnd)
    {
        float left, right, z;
        SwipeSpan(from, to, minLength, maxLength, out left, out right, out z);
        float y = from.y;
        leftEnd = new Vector3(left, y, z);
        rightEnd = new Vector3(right, y, z);
        if (!MayCast(false) || !Pay((right - left) * ManaCostPerMeter, new Vector3((left + right) * 0.5f, y, z))) return null;

        return SpawnStrip(prefab, left, right, y, z, depth);
    }

    /// <summary>x ranges (left, right) of the anti-magic areas crossing the row z that block this spell's element.</summary>
    List<Range> AntiMagicRanges(float z)
    {
        List<Range> ranges = new List<Range>();
        int layer = LayerMask.NameToLayer("EnemiesTrigger");
        if (layer < 0) return ranges;

        Ray ray = new Ray(new Vector3(-99f, 0.5f, z), Vector3.right);
        List<Collider> blockers = new List<Collider>();
        foreach (RaycastHit hit in Physics.RaycastAll(ray, 9999f, 1 << layer))
        {
            AntiMagicArea area = hit.collider.GetComponent<AntiMagicArea>();
            if (area && (spellType == Element.Fire ? area.antiMagicProperties.antiFire : area.antiMagicProperties.antiEarth)) blockers.Add(hit.collider);
        }
        blockers.Sort((a, b) => a.bounds.min.x.CompareTo(b.bounds.min.x));
        foreach (Collider c in blockers) ranges.Add(new Range(c.bounds.min.x, c.bounds.max.x));
        return ranges;
    }
}
