/*
 * Drives one element's slot in the spell HUD. A filled gem shows cooldown progress, the ring
 * objects switch between enabled and disabled, and a broken-gem sprite marks a broken ring. While
 * enabled, it listens to SkillManager's near-break event to run an alert tween. It also listens to
 * Moon's begin and end events to run an eclipse effect when the moon's element matches this slot.
 * On enable it picks up any broken state stored on the matching skill, clears it, and shows the
 * ring as restored. SetBroken can start a tutorial and stop spawned krinkles.
 */
using UnityEngine;

/**
 * @en
 * @brief Play of the spell, when the filled sprite has 100% of fill amount, it changes to broken sprite.
 * 
 * @ko
 * @brief Reproducción del hechizo, cuando el sprite relleno tiene un 100% de fill amountse pone el sprite roto.
 */
public class UISpellsContent : MonoBehaviour
{    
    [SerializeField] private Element element;
    [SerializeField] private GameObject ringEnabled;
    [SerializeField] private GameObject ringDisabled;
    [SerializeField] private GameObject breakingParticles;
    [SerializeField] private GameObject cooldownFinishedParticles;
    [SerializeField] private GameObject ringGlow;
    [SerializeField] private UIFilledSprite gemEnabled;
    [SerializeField] private UISprite gemBroken;
    [SerializeField] private TweenColor alert;
    [SerializeField] private UIHudSkillsEclipse skillEclipse;
    
    /// <summary>
    /// Stays false when gemBroken is not assigned, because SetBroken and FinishCooldown return
    /// before they write it.
    /// </summary>
    private bool broken;
    /// <summary>
    /// Awake records the starting position. SetInitialValues restores it, and the InitLocalPosition
    /// setter lets other code replace it.
    /// </summary>
    private Vector3 initLocalPosition;

    public Element Element { get { return element; } }
    public bool Broken { get { return broken; } }
    public Vector3 InitLocalPosition { get { return initLocalPosition; } set { initLocalPosition = value; } }
    public bool IsActive { get { return gameObject.activeSelf; } }

    private void Awake()
    {
        initLocalPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        SkillManager.OnRingNearBreak += NearBrokenRing;

        Moon.OnMoonBegin += OnMoonBegin;
        Moon.OnMoonEnd += OnMoonEnd;

        // Catches a moon that is already active, since its begin event fired while this slot was
        // not listening.
        if (Moon.CurrentState != null && Moon.CurrentState.moonElement != Element.None)
            OnMoonBegin(Moon.CurrentState.moonElement);
        
        // Only the Thunder slot goes back to the cooldown look on enable, and only when its gem is
        // less than full.
        if(element == Element.Thunder && gemEnabled.fillAmount < 1)
        {
            InitCooldown();    
        }

		bool brokenState = false;
		// For Air, Earth, Energy and Fire, the skill's IsRingBroken is read and then reset to
		// false, so the restore below runs once per recorded break. A break also sets
		// MyMana.initNotBroken. Any other element leaves brokenState false.
		switch(element)
		{
			case Element.Air:
				brokenState = SkillManager.WaveOfAir.IsRingBroken;
				if(brokenState) SkillManager.WaveOfAir.MyMana.initNotBroken = true;
				SkillManager.WaveOfAir.IsRingBroken = false;
				break;
			case Element.Earth:
				brokenState = SkillManager.Mud.IsRingBroken;
				if(brokenState) SkillManager.Mud.MyMana.initNotBroken = true;
				SkillManager.Mud.IsRingBroken = false;
				break;
			case Element.Energy:
				brokenState = SkillManager.EnergyBolt.IsRingBroken;
				if(brokenState) SkillManager.EnergyBolt.MyMana.initNotBroken = true;
				SkillManager.EnergyBolt.IsRingBroken = false;
				break;
			case Element.Fire:
				brokenState = SkillManager.FireWall.IsRingBroken;
				if(brokenState) SkillManager.FireWall.MyMana.initNotBroken = true;
				SkillManager.FireWall.IsRingBroken = false;
				break;
		}
		
		// A recorded break is shown as a full gem with the cooldown finished and no broken sprite.
		if(brokenState)
		{
			SetFillAmount(1);
			FinishCooldown();
			SetBroken(false);
		}
    }
    
    private void OnDisable()
    {
        SkillManager.OnRingNearBreak -= NearBrokenRing;

        Moon.OnMoonBegin -= OnMoonBegin;
        Moon.OnMoonEnd -= OnMoonEnd;
    }

    void NearBrokenRing(Element e, bool aboutToBreak)
    {
        if (e == element)
        {
            if (aboutToBreak)
            {
                // True starts the colour tween. False stops it and first sets the colour to white,
                // so the tween does not stop on a tinted colour.
                alert.enabled = true; 
            }
            else
            {
                alert.color = Color.white;
                alert.enabled = false; 
            }
        }
    }

    void OnMoonBegin(Element moonElement)
    {
        // skillEclipse is optional. Without it, moon events are ignored.
        if(moonElement == element && skillEclipse != null)
            skillEclipse.EclipseBegin();
    }
    void OnMoonEnd(Element moonElement)
    {
        if(moonElement == element && skillEclipse != null)
            skillEclipse.EclipseEnd();
    }
    
    public void SetHudActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetInitialValues()
    {
        if(gemBroken != null)  gemBroken.enabled = false;
        transform.localPosition = initLocalPosition;
    }
    
    public void SetHorizontalPosition(float x)
    {
        Vector3 pos = transform.localPosition;
        pos.x = x;
        transform.localPosition = pos;
    }
    
    public void SetFillAmount(float fillAmount)
    {
        gemEnabled.fillAmount = fillAmount;
    }    
    
    public void InitCooldown()
    {   
        // Cooldown look: the disabled ring is shown and the enabled ring, glow and finish
        // particles are hidden. FinishCooldown reverses this and fills the gem.
        ringEnabled.SetActive(false);
        ringDisabled.SetActive(true);
        ringGlow.SetActive(false);
        if(cooldownFinishedParticles) cooldownFinishedParticles.SetActive(false);
    }
    
    public void FinishCooldown()
    {
        SetFillAmount(1);
        ringEnabled.SetActive(true);
        ringDisabled.SetActive(false);
        ringGlow.SetActive(true);
        if(cooldownFinishedParticles) cooldownFinishedParticles.SetActive(true);
        
        // Slots without a broken sprite stop here, so broken and the breaking particles stay as
        // they were.
        if(gemBroken == null) return;
        broken = false;
        if(breakingParticles) breakingParticles.SetActive(false);
        gemBroken.enabled = false;
    }
    
    public void SetBroken(bool broken)
    {
        // Without gemBroken the call does nothing, so the broken state is not even recorded.
        if(gemBroken == null) return;
        this.broken = broken;
        if(this.broken)
        {
            gemBroken.enabled = true;
            if(breakingParticles) breakingParticles.SetActive(true);
            ringDisabled.SetActive(true);
            ringEnabled.SetActive(false);
            // The tutorial starts only when none is running, the save says the broken-ring
            // tutorial is not done, and the current wave has spawned krinkles. Each spawned
            // krinkle then gets a zero movement direction, and its basic attack mover is paused if
            // it has one.
            if(TutorialManager.CurrentTutorial == null && !SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone && GameManager.LevelManager.CurrentWave.SpawnedKrinkles.Count > 0)
            {
                TutorialManager.StartTutorial("Tutorial/TutorialBrokenRing");
                foreach(GameObject krinkle in GameManager.LevelManager.CurrentWave.SpawnedKrinkles)
                {
                    krinkle.GetComponent<MovementMotor>().movementDirection = Vector3.zero;
                    BasicAttackMoveController attackMover = krinkle.GetComponentInChildren<BasicAttackMoveController>();
                    if(attackMover != null)
                        attackMover.paused = true;
                }
            }
        }
        else
        {
            // Unbreaking only hides the sprite. The rings and particles keep whatever state they
            // had.
            gemBroken.enabled = false;
        }
    }
}
