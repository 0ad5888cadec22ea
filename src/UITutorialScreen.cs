/*
 * Tutorial overlay that shows one of three speech bubbles or a help panel and holds a single
 * pending step callback. Each SetWizardSpeech, SetGloveSpeech, SetRegularSpeech or SetHelp call
 * replaces onPressCallback and sets fowardOnPress and helpBack. Those two flags decide whether
 * Cross (through Foward) or Circle/Start consumes the callback. The callback is cleared before it
 * runs, so it fires once and can install the next step's callback. The screen also mirrors
 * SkillManager's static cooldown and power-up events on spell and power-up widgets, and maps pad
 * buttons, mouse clicks and F1–F5 to power-up and thunder casts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITutorialScreen : UIScreen
{
    #region Inspector

    /// <summary>
    /// When true, Cross or a left click outside play runs onPressCallback through Foward. Each
    /// speech setter assigns it, and SetHelp clears it.
    /// </summary>
    private bool fowardOnPress;
    /// <summary>
    /// True only while the SetHelp panel is the current step. Then Circle, or Start during play,
    /// runs the callback.
    /// </summary>
    private bool helpBack;

    public GameObject HelpInterface;
    public GameObject stick;
    public GameObject slotsSprites;
    public GameObject skipButton;

    public Speech wizardSpeech;
    public Speech gloveSpeech;
    public Speech regularSpeech;
    /// <summary>
    /// Shown only when the current speech advances on Cross, through SetXButtonEnabled.
    /// </summary>
    public GameObject[] xButtons;

    public UISpellsContent energyBolt;
    public UISpellsContent fireWall;
    public UISpellsContent mud;
    public UISpellsContent wind;
    public UISpellsContent iceCrown;
    public UISpellsContent thunder;

    public UIPowerUpButtonContent castleRepair;
    public UIPowerUpButtonContent food;
    public UIPowerUpButtonContent rage;
    public UIPowerUpButtonContent timeStop;

    public GameObject undeadKrinkle;

    [System.Serializable]
    public class Speech
    {
        public GameObject rootObject;
        public UILabel[] labels;

        public Collider forwardButtonCollider;

        public List<GameObject> poses;

        /// <summary>
        /// Writes the same text to every label, shows the bubble, turns off its forward collider
        /// and selects a pose.
        /// </summary>
        public void Enable(string text, int pose = 0)
        {
            foreach (var label in labels)
            {
                label.text = text;
            }

            rootObject.SetActive(true);
            Debug.Log("Tutorial " + rootObject.name + ": " + text);

            forwardButtonCollider.enabled = false;

            SetPose(pose);
        }

        public void Disable() { rootObject.SetActive(false); }

        /// <summary>
        /// Clamps index into the pose list and activates only that pose. With three poses, -2 picks
        /// pose 0 and 7 picks pose 2. With an empty list nothing is activated.
        /// </summary>
        void SetPose(int index)
        {
            if (index < 0) index = 0;
            if (index > poses.Count - 1) index = poses.Count - 1;

            for (int i = 0; i < poses.Count; i++) { poses[i].SetActive(i == index);}
        }
    }

    #endregion

    #region Variables

    protected Action onPressCallback;

    protected List<UISpellsContent> spells = new List<UISpellsContent>();
    protected bool canSkip = false;

    /// <summary>
    /// The setter also shows or hides the skip button, so assigning through the property keeps the
    /// button in step with what Skip checks.
    /// </summary>
    public bool CanSkip
    {
        get { return canSkip; }
        set {
            canSkip = value;

            if (skipButton)
                skipButton.SetActive(canSkip);
        }
    }
	/// <summary>
	/// Horizontal spacing between spell widgets used by RefreshUISpellsContents.
	/// </summary>
	protected float spellsSpriteWidth = 130;

    #endregion

    #region Properties

    public bool HasHelpInterface { get { return HelpInterface != null; } }

    #endregion

    #region Behavior

    protected override void Awake()
    {
        base.Awake();
        
        // Unassigned spells are skipped, so Open can hide every listed spell without null checks.
        if (energyBolt) spells.Add(energyBolt);
        if (fireWall) spells.Add(fireWall);
        if (mud) spells.Add(mud);
        if (wind) spells.Add(wind);
        if (iceCrown) spells.Add(iceCrown);
        if (thunder) spells.Add(thunder);

        // Must come after the spells are collected, because Open hides each one.
        Open();

        SkillManager.OnCooldownInit += HandleOnCooldownInit;
        SkillManager.OnCooldownFinished += HandleOnCooldownFinished;
        SkillManager.OnCooldownUpdated += HandleOnCooldownUpdated;
        SkillManager.OnPowerUpUsed += HandleOnPowerUpUsed;
    }

    private void OnDestroy()
    {
        SkillManager.OnCooldownInit -= HandleOnCooldownInit;
        SkillManager.OnCooldownFinished -= HandleOnCooldownFinished;
        SkillManager.OnCooldownUpdated -= HandleOnCooldownUpdated;
        SkillManager.OnPowerUpUsed -= HandleOnPowerUpUsed;

        if (RaltazoInput.Instance != null)
            RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
    }

    private void Update()
    {
        // While input is locked, the mouse and F-key shortcuts are ignored as well.
        if (LockInteraction.LockedInput()) { return; }

        // A left click outside play acts as Cross. It advances speech and, in non-cursor mode,
        // also tries to cast Time Stop.
        if (Input.GetMouseButtonDown(0) && !GameCycle.playing)
            OnButtonPress(RaltazoInput.Button.PS_Cross);

        if (Input.GetKeyDown(KeyCode.F5)) UseThunder();
        if (Input.GetKeyDown(KeyCode.F1)) UsePowerUp(castleRepair);
        if (Input.GetKeyDown(KeyCode.F2)) UsePowerUp(food);
        if (Input.GetKeyDown(KeyCode.F3)) UsePowerUp(rage);
        if (Input.GetKeyDown(KeyCode.F4)) UsePowerUp(timeStop);
    }


    // Handling Buttons

    public override void Open()
    {
        if (stick) stick.gameObject.SetActive(false);

        DisableAllSpeeches();

        if (skipButton) skipButton.SetActive(false);
        if (undeadKrinkle != null) undeadKrinkle.SetActive(false);
        
        foreach (var spell in spells)
            spell.gameObject.SetActive(false);

        base.Open();

        // Awake opens the screen too: the handler is added once.
        if (RaltazoInput.Instance != null)
        {
            RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
            RaltazoInput.Instance.OnButtonPress += OnButtonPress;
        }
    }

    void HelpClose()
    {
        var action = onPressCallback;
        onPressCallback = null;

        if(action != null){action();}
    }
       
    /// <summary>
    /// With helpBack true and fowardOnPress false, only Circle, or Start during play, runs the
    /// callback. HelpInterface must be assigned.
    /// </summary>
    public void SetHelp(Action callback = null)
    {
        onPressCallback = callback;
        fowardOnPress = false;
        helpBack = true;
        DisableAllSpeeches();
        HelpInterface.SetActive(true);
    }

    public override void Close()
    {
        base.Close();

        if (RaltazoInput.Instance != null)
            RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
    }
	
    /// <summary>
    /// Each speech setter shows one bubble and hides the other two, so at most one is visible. Each
    /// also hides undeadKrinkle and replaces any pending callback.
    /// </summary>
    public void SetWizardSpeech(string text, bool fowardOnPress, int pose, Action callback = null)
    {
        this.fowardOnPress = fowardOnPress;
        helpBack = false;

        wizardSpeech.Enable(Localization.Localize(text), pose);
        gloveSpeech.Disable();
        regularSpeech.Disable();
        // X prompts appear only when Cross will advance this speech.
        SetXButtonEnabled(fowardOnPress);

        onPressCallback = callback;

        if (undeadKrinkle != null)
            undeadKrinkle.SetActive(false);
    }

    public void SetGloveSpeech(string text, bool fowardOnPress, int pose, Action callback = null)
    {
        this.fowardOnPress = fowardOnPress;
        helpBack = false;

        wizardSpeech.Disable();
        gloveSpeech.Enable(Localization.Localize(text), pose);
        regularSpeech.Disable();
        SetXButtonEnabled(fowardOnPress);

        onPressCallback = callback;

        if(undeadKrinkle != null) 
            undeadKrinkle.SetActive(false);
    }

    /// <summary>
    /// The regular bubble has no pose argument, so pose 0 is used.
    /// </summary>
    public void SetRegularSpeech(string text, bool fowardOnPress, Action callback = null)
    {
        this.fowardOnPress = fowardOnPress;
        helpBack = false;

        wizardSpeech.Disable();
        gloveSpeech.Disable();
        regularSpeech.Enable(Localization.Localize(text));
        SetXButtonEnabled(fowardOnPress);

        onPressCallback = callback;

        if (undeadKrinkle != null)
            undeadKrinkle.SetActive(false);
    }

    public void DisableAllSpeeches ()
    {
        wizardSpeech.Disable();
        gloveSpeech.Disable();
        regularSpeech.Disable();
    }
	
	public void EnableStickArrow (bool enable) { stick.SetActive(enable); }
	
    public void EnableUndeadKrinkle() 
    {
        if (undeadKrinkle != null)
            undeadKrinkle.SetActive(true);
        
        SoundFXManager.Play("Undead_Attack", false);
    }
    

    /// <summary>
    /// One button can trigger several actions. In non-cursor mode, Cross casts Time Stop if shown
    /// and advances. Triangle skips if allowed and casts Rage. Circle casts Castle Repair and can
    /// close a help step.
    /// </summary>
    private void OnButtonPress(RaltazoInput.Button button)
    {
        if (LockInteraction.LockedInput()) { return; }

        if (button == RaltazoInput.Button.PS_Triangle) { Skip(); }
        if (button == RaltazoInput.Button.PS_R2 || button == RaltazoInput.Button.PS_R1) { UseThunder(); }
        if (RaltazoInput.useCursor)
        {
            if (button == RaltazoInput.Button.DownArrow) { UsePowerUp(timeStop); }
            if (button == RaltazoInput.Button.UpArrow) { UsePowerUp(rage); }
            if (button == RaltazoInput.Button.LeftArrow) { UsePowerUp(food); }
            if (button == RaltazoInput.Button.RightArrow) { UsePowerUp(castleRepair); }
        }
        else
        {
            if (button == RaltazoInput.Button.PS_Cross) { UsePowerUp(timeStop); }
            if (button == RaltazoInput.Button.PS_Triangle) { UsePowerUp(rage); }
            if (button == RaltazoInput.Button.PS_Square) { UsePowerUp(food); }
            if (button == RaltazoInput.Button.PS_Circle) { UsePowerUp(castleRepair); }
        }
        
        if (button == RaltazoInput.Button.PS_Cross)
        {
            Debug.Log("Tutorial Forward!!!");
            Foward();
        }
        // Consumes the callback only during a help step. Speech steps ignore Circle here.
        if (button == RaltazoInput.Button.PS_Circle || ((button == RaltazoInput.Button.Start) && GameCycle.playing) )
        {             
            if (onPressCallback != null && helpBack)
            {

                // Cleared before invoking so the callback can set a new one without it being
                // wiped.
                Action action = onPressCallback;
                onPressCallback = null;

                action();

            }
        }
    }

    private void Foward()
    {
        // Does nothing for steps that do not advance on press or have no callback.
        if (!fowardOnPress || onPressCallback == null) { return; }

        Action action = onPressCallback;
        onPressCallback = null;

        action();
    }

    private void Skip()
    {
        // Skipping needs CanSkip set through the property.
        if (!CanSkip) { return; }
        if (LockInteraction.LockedInput()) { return; }

        TutorialManager.SkipTutorial();
    }

    private void SetXButtonEnabled(bool enabled)
    {
        foreach (GameObject obj in xButtons)
        {
            obj.SetActive(enabled);
        }
    }
    
	
	
    // Handle UI
    public void RefreshUISpellsContents(List<Element> elements)
    {
        // Thunder is shown separately, and the remaining elements are centred on 0 in steps of
        // spellsSpriteWidth. With width 130 and three elements, (3-1)/2 = 1 with offset 0 gives
        // -130, 0, 130. With four, 1 + 0.5 gives -195, -65, 65, 195. Only the first elementsCount
        // entries are read, so Thunder is expected last.
        float offset = 0f;
        int elementsCount = elements.Contains(Element.Thunder) ? elements.Count - 1 : elements.Count;

        if (elementsCount % 2 == 0) { offset = 0.5f; }

        for (int i = 0; i < elementsCount; i++)
        {
            UISpellsContent spell = GetSpellContentByElement(elements[i]);
            if (spell == null) continue;

            spell.SetHudActive(true);
            // The centring term uses elementsCount with integer division, so Thunder is left out.
            spell.SetHorizontalPosition(spellsSpriteWidth * i - (spellsSpriteWidth * ((elementsCount - 1) / 2 + offset)));

        }

        // Thunder's widget is shown only when Thunder is in the list. The thunder field must be
        // assigned, since it is used here without a check.
        GetSpellContentByElement(Element.Thunder).SetHudActive(elements.Contains(Element.Thunder));
    }

    
    public void EnablePowerUpButton(PowerUp.Type powerUpType)
    {
        // The first power-up whose type matches is enabled, and an unmatched type changes nothing.
        if(powerUpType  == castleRepair.type) castleRepair.SetActive(true);
        else if(powerUpType == food.type) food.SetActive(true);
        else if(powerUpType == rage.type) rage.SetActive(true);
        else if(powerUpType == timeStop.type) timeStop.SetActive(true);
    }


    // Handling Skill Cooldown
    private UISpellsContent GetSpellContentByElement(Element element)
    {
        // Elements without a widget map to null, and callers skip them.
        switch (element)
        {
            case Element.Energy: return energyBolt;
            case Element.Fire: return fireWall;
            case Element.Air: return wind;
            case Element.Water: return iceCrown;
            case Element.Earth: return mud;
            case Element.Thunder: return thunder;
            default: break;
        }

        return null;
    }

    void HandleOnCooldownInit(Element element)
    {
        // During rage, cooldown init, updates and finishes leave the widgets untouched.
        if (SkillManager.UnderRageEffect) { return; }

        UISpellsContent spell = GetSpellContentByElement(element);
        if (spell == null) { return; }

        spell.InitCooldown();
    }

    void HandleOnPowerUpUsed(PowerUp powerUp)
    {
        // Any power-up use hides all four buttons, whichever PowerUp was passed.
        if (castleRepair != null) castleRepair.gameObject.SetActive(false);
        if (food != null) food.gameObject.SetActive(false);
        if (rage != null) rage.gameObject.SetActive(false);
        if (timeStop != null) timeStop.gameObject.SetActive(false);
    }

    void HandleOnCooldownUpdated(Element element, float percent)
    {
        if (SkillManager.UnderRageEffect) { return; }

        UISpellsContent spell = GetSpellContentByElement(element);
        if (spell == null) { return; }

        spell.SetFillAmount(percent);
    }

    void HandleOnCooldownFinished(Element element)
    {
        if (SkillManager.UnderRageEffect) { return; }

        UISpellsContent spell = GetSpellContentByElement(element);
        // A finish event is ignored for a widget that is not active.
        if (spell == null || !spell.IsActive) { return; }

        spell.FinishCooldown();
    }


    // Handling PowerUp clicks
    private void UseThunder()
    {
        // Thunder cannot be cast while input is locked or the game is paused.
        if (LockInteraction.LockedInput() || GameCycle.paused)
        { return; }

        SkillManager.OnThunderClicked();
    }

    private void UsePowerUp(UIPowerUpButtonContent button)
    {
        if (LockInteraction.LockedInput()) { return; }
        if (button == null) { return; }
        // Only a visible button can cast, which ties casting to EnablePowerUpButton and
        // HandleOnPowerUpUsed.
        if (!button.gameObject.activeSelf) { return; }

        // The cast position is zero for every power-up except Food, which is given (0, 0, 10).
        Vector3 touchPosition = Vector3.zero;
        switch (button.type)
        {
            case PowerUp.Type.CastleRepair:
                SkillManager.CastleRepair.Cast(touchPosition, true);
                break;
            case PowerUp.Type.Food:
                touchPosition = new Vector3(0, 0, 10);
                SkillManager.Food.Cast(touchPosition, true);
                break;
            case PowerUp.Type.Rage:
                SkillManager.Rage.Cast(touchPosition, true);
                break;
            case PowerUp.Type.TimeStop:
                SkillManager.TimeStop.Cast(touchPosition, true);
                break;
        }
    }
    #endregion
}
