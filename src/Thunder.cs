/*
 * Casts a thunder strike at a position when the cooldown is idle. It spawns the small prefab on
 * castle stages and the large one elsewhere, gives the strike the current upgrade's damage, and
 * destroys it after that upgrade's destroy time. The level is synced from save data on every read
 * and clamped to the last upgrade, and setting it pushes that upgrade's cooldown to the base
 * class.
 */
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(Cooldown))]
public class Thunder : CooldownSpell {
    [System.Serializable]
    public class SpellUpgrade : CooldownSpell.SpellUpgrade {
    }

    public List<SpellUpgrade> upgrades;
    public GameObject prefabSmall;
    public GameObject prefabLarge;

    private GameObject thunder;

    public Damage Damage { get { return new Damage(spellType, upgrades[Level].damage, false); } }

    public float DestroyTime { get { return upgrades[Level].destroyTime; } }

    public override int Level {
        get {
            // The workshop level is kept in the save (level_thunder), as the mana spells keep theirs.
            SaveDataVita.SaveDataT data = SaveGameVita.Data;
            // Assigning Level runs the setter, which reads Level again; by then level matches the
            // save, so this branch does not run a second time.
            if (data != null && data.workshopUpgradeInfo.level_thunder != level) Level = data.workshopUpgradeInfo.level_thunder;
            // With 3 upgrades, a saved level of 5 gives index 2.
            return level < upgrades.Count - 1 ? level : upgrades.Count - 1;
        }
        set {
            level = value;
            UpdateCooldownAttributes(upgrades[Level].cooldown);
        }
    }

    float Cooldown { get { return upgrades[Level].cooldown; } }

    override protected void Awake() {
        base.Awake();
        cooldown.cooldown = Cooldown;
    }

    public void Cast(Vector3 position) {
        // While the cooldown component is enabled, casting does nothing.
        if (cooldown.enabled) return;
        if (!enabled) return;

        if (LevelManager.IsCastleStage) {
            thunder = Spawner.Spawn(prefabSmall, position, prefabSmall.transform.rotation);
        } else {
            thunder = Spawner.Spawn(prefabLarge, position, prefabLarge.transform.rotation);
        }

        Destroy(thunder, DestroyTime);

        Attack attack = thunder.GetComponent<Attack>();

        attack.Dmg = Damage;

        // Enabling the cooldown blocks further casts until it is disabled again.
        cooldown.enabled = true;
        Debug.Log("Cast Thunder at " + position);
        SkillManager.SpellCast(this);
    }

    public void Charge(float percentage) {
        cooldown.Regenerate(percentage);
    }

    public Cooldown getCooldown() {
        return cooldown;
    }
}
