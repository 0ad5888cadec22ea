/*
 * Lets the player shift the interface sideways with the stick, between 0 and ajustlimit, and then
 * confirm before the value is saved. Open loads the saved displacement, and each stick tilt steps
 * it by sliderSpeed. Return or circle opens the confirmation screen. Accepting sets
 * confirmationPositive, so Close writes screenDisplacement and resolutionComplete and autosaves.
 * The static fromSettings flag picks whether accepting returns to settings or to the start screen.
 * onConfirmation blocks input while the confirmation is showing.
 */
using UnityEngine;

/**
 * @en
 * @brief Screen to adjust the displacement of the interface on the screen.
 * 
 * @ko
 * @brief Pantalla para ajustar el desplazamiento de la interfaz en la pantalla.
 */
public class UIScreenResolution : UIScreen
{
    public float ajustlimit = 100;
    public GameObject closeLabel;
    public Transform confirmLabel;
    public float sliderSpeed;
    /// <summary>
    /// Static so a caller can set it before the screen opens. OnDisable clears it, so each opening
    /// from settings must set it again.
    /// </summary>
    public static bool fromSettings;

	private SaveGameVita save;
	private SaveDataVita.SaveDataT saveData;
	private float currentDisplacement;
    private float value;
	private bool onConfirmation;
	/// <summary>
	/// Only ToStartScreen sets this and Open resets it, so Close saves only after an accepted
	/// confirmation.
	/// </summary>
	private bool confirmationPositive;

	protected override void Awake()
	{
		base.Awake();
		
		save = SaveGameVita.Instance;
		saveData = save.saveDataVita.data;
	}

    void LateUpdate()
    {
		// GetKey stays true on every frame the key is held. Returning here while onConfirmation is
		// set stops a held Return from reopening the confirmation.
		if(onConfirmation)
			return;
        if(Input.GetKey(KeyCode.Return))
        {
            DisplacementConfirmation();
        }
    }

	public override void Open()
	{   
		confirmationPositive = false;
		
		// Outside the settings flow, input is unlocked, the close label is hidden and the confirm
		// label is centred at x = 0.
		if(!fromSettings)
		{
            LockInteraction.LockInputFromGeneral = false;
			
            closeLabel.SetActive(false);
			Vector3 pos = confirmLabel.localPosition;
			pos.x = 0;
			confirmLabel.localPosition = pos;
		}
		// Starts from the saved value. Unconfirmed changes are dropped, because Close writes only
		// after confirmation.
		currentDisplacement = saveData.screenDisplacement;
		base.Open();
	}
	
	
    public override void Close()
    {
		LoadingTurnOnOff.isFullscreenLoad = false;
		
        if(confirmationPositive)
        {
            saveData.screenDisplacement = currentDisplacement;
			saveData.resolutionComplete = true;
			Debug.Log("Screen edge saved: " + currentDisplacement);
            SaveGameVita.Instance.AutoSave(null, false);
        }
        base.Close();
    }

	private void ToStartScreen()
	{   
		confirmationPositive = true;
		SoundFXManager.Play("Button_Confirm", false);
		// From settings, the settings screen reopens and this one is hidden. Otherwise the start
		// screen is shown and Close runs, which saves because confirmationPositive is now true.
		if (fromSettings)
		{
			UIMapSelect.Instance.OpenSettings(true);
			Hide();
		}
		else
		{
			UIManager.ChangeToScreen("StartScreen", false);
			Close();
		}
	}

    #region PSMoveInput

    #region Enable_And_Disable

    void OnEnable()
    {
        RaltazoInput.Instance.OnButtonPress += OnButtonPress;
        RaltazoPSMoveGestures.Instance.OnCursorUpdate += OnStickUpdate;
        RaltazoPSMoveGestures.Instance.resolutionOn = true;
    }

    void OnDisable()
    {
		// Resets both flags, so the next opening has no pending confirmation and uses the
		// start-screen flow unless fromSettings is set again.
		onConfirmation = false;
		fromSettings = false;
		
		if(RaltazoInput.Instance != null)
        	RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
			
        if(RaltazoPSMoveGestures.Instance)
        {
            RaltazoPSMoveGestures.Instance.OnCursorUpdate -= OnStickUpdate;
            RaltazoPSMoveGestures.Instance.resolutionOn = false;
        }
    }

    #endregion

    private void OnButtonPress(RaltazoInput.Button button)
    {
		if(button == RaltazoInput.Button.PS_Circle && !onConfirmation)
			DisplacementConfirmation();
			
		// Cross backs out only when the screen was opened from settings.
		if(fromSettings && button == RaltazoInput.Button.PS_Cross && !onConfirmation)
			BackToSettings();
    }

    private void OnStickUpdate(Vector2 v2)
    {
        // Only the horizontal axis counts, and below only its sign matters, not its size.
        if(v2.x != 0 && !onConfirmation)
			UpdateItemsPosition(v2);
    }
    #endregion
	
	private void UpdateItemsPosition(Vector2 v2)
	{
		float sign = Mathf.Sign(v2.x);
		// With sliderSpeed 2 and ajustlimit 100, pushing right from 99 gives 101, which is clamped
		// to 100. Pushing left from 1 gives -1, which becomes 0. currentDisplacement is written
		// back, so it never leaves the range.
		currentDisplacement += sign*sliderSpeed;
		
		if (currentDisplacement <= ajustlimit && currentDisplacement >= 0)
            ajustmentAmount = currentDisplacement;
        else
        {
            if(currentDisplacement > ajustlimit) ajustmentAmount = ajustlimit;
            if(currentDisplacement < 0) ajustmentAmount = 0;
    		currentDisplacement = ajustmentAmount;
        }
		AjustInterfaceWithInitialDisplacement(false);
	}
	
	private void BackToSettings()
	{   
		SoundFXManager.Play("Button_Back", false);
		UIMapSelect.Instance.OpenSettings(true);
	}
	
	private void BackToSetResolution()
	{   
		onConfirmation = false;
		
		SoundFXManager.Play("Button_Back", false);
		// Rejecting clears onConfirmation and returns to the adjustment screen, so the player can
		// keep moving the edge.
		UIManager.ChangeToScreen("SetResolution", false);
	}
	
	private void DisplacementConfirmation()
	{   
		// Set before the confirmation opens, so stick, button and Return input here are ignored
		// until BackToSetResolution or OnDisable clears it.
		onConfirmation = true;
		SoundFXManager.Play("Button_Confirm", false);
		UIConfirmationScreen.Config(Localization.Localize("screenAdjust_confirm_text"),
		Localization.Localize("screenAdjust_title"), ToStartScreen, BackToSetResolution);
		UIManager.ChangeToScreen("Confirm", true);
	}
}
