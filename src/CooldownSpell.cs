/*
 * Base for spells that use a sibling Cooldown component: Awake links it back to this spell and its
 * element, and subclasses set its duration through UpdateCooldownAttributes.
 */
using UnityEngine;

public class CooldownSpell : Spell
{
    public class SpellUpgrade
    {
        public float damage;
        public float destroyTime;
        public float cooldown;
    }

    protected Cooldown cooldown;

    protected override void Awake()
    {
        cooldown = this.GetComponent<Cooldown>();
        cooldown.Spell = this;
        cooldown.Element = SpellType;
    }

    protected void UpdateCooldownAttributes(float cd)
    {
        cooldown.cooldown = cd;
    }
}
