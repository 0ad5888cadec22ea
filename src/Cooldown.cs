/*
 * Counts a spell's cooldown down while the component is enabled and reports progress to
 * SkillManager by element. Enabling starts or resumes a countdown. Update lowers the timer by
 * frame time and switches the component off at zero. Disabling zeroes the timer and reports the
 * cooldown finished. Regenerate and Degenerate move the timer by a fraction of the duration.
 */
using UnityEngine;

public class Cooldown : MonoBehaviour
{
    public float cooldown;

    public bool upgradeBased;
    public bool empty;

    float timer;
    public float Percent
    {
        // Fraction of the cooldown already elapsed: duration 10 with timer 4 left gives 1 - 0.4 =
        // 0.6, and 1 means ready.
        get { return 1 - timer / duration; }
    }

    float duration;

    float Duration
    {
        get { return this.cooldown; }
    }

    Spell spell;
    public Spell Spell
    {
        get { return this.spell; }
        set { this.spell = value; }
    }

    Element element;
    public Element Element
    {
        get { return this.element; }
        set { this.element = value; }
    }

    protected void Awake()
    {
        this.enabled = false;
        this.element = spell.SpellType;
        duration = Duration;

        GameCycle.OnGameInit += OnGameInit;
    }

    protected void OnEnable()
    {
        duration = Duration;
        // A timer still above 0, for example one raised by Degenerate just before it enabled the
        // component, is resumed rather than restarted.
        if (timer == 0)
            timer = duration;

        // Turning off here runs OnDisable, which zeroes the timer but, since the spell is
        // disabled, reports no finished cooldown.
        if( spell.enabled == false )
        {
            SkillManager.DisableSpell(this.element);
            this.enabled = false;
            return;
        }

        SkillManager.CooldownInit(this.element);
        if ( this.element == Element.Fire )
            Debug.Log("Fire Enabled");
    }

	protected void OnDestroy()
	{
		GameCycle.OnGameInit -= OnGameInit;
	}

    protected void OnDisable()
    {
        timer = 0;
        if( this.spell != null && this.spell.enabled == true )
            SkillManager.CooldownFinished(this.element);
    }

    protected void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
            timer = 0;

        SkillManager.CooldownUpdated(this.element, Percent);

        if (timer == 0)
            this.enabled = false;
    }

    public void Regenerate(float percentage)
    {
        // Takes a share of the full duration off: duration 8 and 0.25 remove 2 seconds. If this
        // reaches 0 while enabled, the next Update switches the component off.
        timer -= duration * percentage;

        if (timer < 0)
            timer = 0;
    }

    public void Degenerate(float percentage)
    {
        duration = Duration;
        timer += duration * percentage;

        if (timer > duration)
            timer = duration;

        if (timer > 0)
            this.enabled = true;

        SkillManager.CooldownUpdated(this.element, Percent);
    }

    void OnGameInit()
    {
		// With empty set, the game starts with a full cooldown running; otherwise the timer is 0
		// and the component stays off, so the spell is ready.
		timer = empty ? Duration : 0;
        this.enabled = empty;

        if( spell.enabled == false )
            return;

        SkillManager.CooldownUpdated(this.element, Percent);
    }
}
