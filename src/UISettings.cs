/*
 * Settings screen that loads saved volumes in Awake, shows them on the music and effects sliders
 * in Open, and writes slider values back to the save through SetVolumeDisplay when leaving by
 * CloseButton or EraseData. Open and Close are paired: both pick their event set from
 * RaltazoInput.useCursor, so the flag must hold the same value at Close for Open's handlers to be
 * removed. In cursor mode OnButtonPress moves index over buttons 0–4, and Cross confirms through
 * UnpressSelectedButton and actionArray. OnStickUpdate moves whichever slider is focused.
 * volumeSetDelay, grown in Update, throttles how often volumes are applied and the confirm sound
 * plays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Settings screen with two input modes: with RaltazoInput.useCursor it navigates buttons by index and
/// drives sliders from stick updates, otherwise it listens to the sliders' own value changes.
/// </summary>
public class UISettings:UIScreen
{
	public UISlider sliderFX;
	public override void Open()
	{
		base.Open();
		// Focus starts on index 1. In cursor mode that button is pressed at once, so one entry is
		// highlighted from the start.
		index=1;
		
		 if(RaltazoInput.useCursor){
			buttons[index].OnPress(true);
			
			RaltazoInput.Instance.OnButtonPress+=OnButtonPress;
			RaltazoPSMoveGestures.Instance.OnCursorUpdate+=OnStickUpdate;
			RaltazoPSMoveGestures.Instance.settingsOn=true;
		}else{
			sliderFX.onValueChange+=OnThouchUpdateFX;
			sliderMusic.onValueChange+=OnThouchUpdateMusic;
		}
		// Sliders are reached through each button's parent, so buttons[3] must sit under the music
		// slider and buttons[4] under the effects slider. OnStickUpdate relies on the same layout.
		buttons[3].transform.parent.GetComponent<UISlider>().sliderValue=volumeMusic;
		buttons[4].transform.parent.GetComponent<UISlider>().sliderValue=volumeFX;
		
	}
	public UISlider sliderMusic;
	
	public override void Close()
	{
		if(RaltazoInput.useCursor){
			RaltazoInput.Instance.OnButtonPress-=OnButtonPress;
			RaltazoPSMoveGestures.Instance.OnCursorUpdate-=OnStickUpdate;
			RaltazoPSMoveGestures.Instance.settingsOn=false;
		}else{
			sliderFX.onValueChange-=OnThouchUpdateFX;
			sliderMusic.onValueChange-=OnThouchUpdateMusic; 
		}
		
		base.Close();
	}
	
	public List<UISettingsBottonScale> buttons;
	private UISettingsBottonScale currentButton;
	
	public float sliderSpeed;
	
	private Action[] actionArray;
	
	private SaveGameVita save;
	private SaveDataVita.SaveDataT saveData;
	private int index;
	private float volumeFX;
	private float volumeMusic;
	
	/// <summary>
	/// Selecting a different button unpresses the previous one. Selecting the current one again, as
	/// Cross does, runs actionArray for ids 0–2, and ids 3 and up run nothing. When no button is
	/// current yet, the call only records pButton.
	/// </summary>
	public void UnpressSelectedButton(UISettingsBottonScale pButton)
	{
		if (currentButton != null) {
			if(pButton._id!=currentButton._id){
				currentButton.Unpressed ();
			}else{			
				if (pButton._id < 3) {
					actionArray[pButton._id].Invoke();
				}
	    }	
		}
		
		currentButton = pButton;
	}

	protected override void Awake ()
	{
		base.Awake();
		// Starting at the 0.1 threshold means one frame of Update pushes the delay past it, so the
		// first volume change is applied at once.
		volumeSetDelay=0.1f;
		save = SaveGameVita.Instance;
		saveData = save.saveDataVita.data;
		volumeFX = saveData.volumeFX;
		volumeMusic = saveData.volumeMusic;

	

		// Indexed by button id in UnpressSelectedButton: 0 erases data, 1 closes, 2 shows credits.
		actionArray = new Action[] { 
			() =>  EraseData(), 
			() =>  CloseButton(), 
			() =>  ShowCredits()
		};
	}
	
	private void ToScreenAdjustment()
	{
		SoundFXManager.Play("Button_Confirm", false);
		UIMapSelect.Instance.secondaryLayer = true;
		UIScreenResolution.fromSettings = true;
		UIManager.ChangeToScreen("SetResolution", false);
	}
	
	private void ShowCredits()
	{
		SoundFXManager.Play("Button_Confirm", false);		
		UIMapSelect.Instance.secondaryLayer = true;
		UICredits.fromSettings = true;
		UIManager.ChangeToScreen("Credits", false);		
	}
	
	/// <summary>
	/// Saves the slider volumes before leaving, then returns to the keyboard or the standard map
	/// selection screen, chosen by the saved pcUseKeyboard flag.
	/// </summary>
	public void CloseButton()
	{
		if (LockInteraction.LockedInput()) {return;}
		SoundFXManager.Play("Button_Back", false);
		UIMapSelect.Instance.secondaryLayer = false;
		SetVolumeDisplay();
		if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard) UIManager.ChangeToScreen("MapSelection_K", false);
		else UIManager.ChangeToScreen("MapSelection", false);
		UIMapSelect.Instance.AjustLayout();
	}

	void Update() {
		volumeSetDelay+=Time.deltaTime;

		// PC KEYBOARD
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton2)) {
			// Toggling input mode flips and auto-saves the flag, closes the map menu and the
			// current scene, and restarts from the intro message so the interface is built again
			// for the new input.
			SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard=!SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard;
			if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard) {
				LanguageSelector.Instance.SetInputs(false);
			} else {
				LanguageSelector.Instance.SetInputs(true);
			}
			SaveGameVita.Instance.AutoSave();
			UIMapSelect.Instance.Close ();
			VisualSceneLoader.Instance.DestroyCurrentScene();
			UIManager.ChangeToScreen("IntroMessage", false);
			Debug.LogWarning("NEED TO RELOAD INTERFACE");
		}
		
		
	}
	
	/// <summary>
	/// Confirm callback passed to the confirmation screen by EraseData.
	/// </summary>
	void ResetData () {
		LoadingTurnOnOff.isFullscreenLoad = true;
		UIMapSelect.Instance.Close();
		GameProgress.Instance.ResetData();	
	}
	
	/// <summary>
	/// The sliders are the source of truth here: their values go to both sound managers, into
	/// saveData, back into the save record, and then to AutoSave.
	/// </summary>
	void SetVolumeDisplay() {
		LoadingTurnOnOff.isFullscreenLoad = false;
		
		volumeFX = sliderFX.sliderValue;
		SoundFXManager.SetVolume(volumeFX);
		
		volumeMusic = sliderMusic.sliderValue;
		SoundMusicManager.SetVolume(volumeMusic);
		
		saveData.volumeFX = volumeFX;
		saveData.volumeMusic = volumeMusic;
		
		SaveGameVita.Instance.saveDataVita.data = saveData;
		Debug.Log("Volumes saved: music " + volumeMusic.ToString("0.##") + ", effects " + volumeFX.ToString("0.##"));
		SaveGameVita.Instance.AutoSave();
	}
	
	void EraseData () {
		SoundFXManager.Play("Button_Confirm", false);
		UIMapSelect.Instance.secondaryLayer = true;
		SetVolumeDisplay();
		// ResetData runs on confirm and BackToSettings on cancel. Volumes are saved beforehand, so
		// slider changes survive an erase.
		UIConfirmationScreen.Config(Localization.Localize("confirmation_settings_erase_data"), Localization.Localize("help_settings_title"), ResetData, BackToSettings);
		UIManager.ChangeToScreen("Confirm", false);
	}
	
	void BackToSettings() {
		SoundFXManager.Play("Button_Back", false);
		UIMapSelect.Instance.OpenSettings(true);
	}

	private void OnStickUpdate(Vector2 v2){
		if(RaltazoInput.useCursor){
			// Only the slider entries respond: index 3 is music, index 4 is effects.
			if(index>2){
				float val=
					currentButton.transform.parent.GetComponent<UISlider>().sliderValue;
				
				// Only the direction of x is used, so each update moves the slider by sliderSpeed.
				// For example, 0.95 plus 0.1 to the right gives 1.05, which is clamped to 1.
				float sign=v2.x/Mathf.Abs(v2.x);
				val+=((sign)*sliderSpeed);
				if(val<=1&&val>=0){
					currentButton.transform.parent.GetComponent<UISlider>().sliderValue=val;
				}else{
					if(val>1)currentButton.transform.parent.GetComponent<UISlider>().sliderValue=1;
					if(val<0)currentButton.transform.parent.GetComponent<UISlider>().sliderValue=0;
				}
				// The slider moves on every update, but volume and sound are applied at most once
				// per 0.1 s of accumulated delay.
				if(volumeSetDelay>0.1f){
					volumeSetDelay=0;
					if(index==4){
						volumeFX =  currentButton.transform.parent.GetComponent<UISlider>().sliderValue;
						SoundFXManager.SetVolume(volumeFX);
						SoundFXManager.Play("Button_Confirm", false);
					}else{
						volumeMusic =  currentButton.transform.parent.GetComponent<UISlider>().sliderValue;
						SoundMusicManager.SetVolume(volumeMusic);	
					}
				}
			}
			
		}
	}
	float volumeSetDelay;
	/// <summary>
	/// Applies the effects volume on every slider change. In touch mode the confirm sound is
	/// limited to once per 0.1 s.
	/// </summary>
	private void OnThouchUpdateFX(float val){
		
			volumeFX = val;
			SoundFXManager.SetVolume(volumeFX);
		if(!RaltazoInput.useCursor){
			
			
			volumeFX = val;
			SoundFXManager.SetVolume(volumeFX);
			if(volumeSetDelay>0.1f){
				volumeSetDelay=0;
				SoundFXManager.Play("Button_Confirm", false);
				
			}
		}
	}
	
	private void OnThouchUpdateMusic(float val){
		
		volumeMusic = val;
			
			SoundMusicManager.SetVolume(volumeMusic);
		
		
		if(!RaltazoInput.useCursor){
			// Music uses a shorter 0.025 s throttle. The volume has already been applied above on
			// every change.
			if(volumeSetDelay>0.025F){
			volumeSetDelay=0;
			volumeMusic = val;
			
			SoundMusicManager.SetVolume(volumeMusic);
			}
		}
		
		
	}
	
	private void OnButtonPress(RaltazoInput.Button button){
		
		if (LockInteraction.LockedInput()) {return;}
		if(button == RaltazoInput.Button.PS_Cross){
			
			UnpressSelectedButton(currentButton);
			
		}
		if(button ==RaltazoInput.Button.PS_Circle){
			CloseButton();
		}
		// Down steps backwards but jumps from 1 to 4, and 0 wraps to -1 + 5 = 4. Traced:
		// 4→3→2→1→4, and 0→4.
		if(button ==RaltazoInput.Button.DownArrow||button ==RaltazoInput.Button.DownArrowAxis1){ 
			if(index!=1){
				index--;
				if(index<0)index+=5;
			}else{
				index=4;
			}
			buttons[index].OnPress(true);
			
			SoundFXManager.Play("Button_Select", false);
		}
		if(button ==RaltazoInput.Button.UpArrow||button ==RaltazoInput.Button.UpArrowAxis1){
			// Up steps forwards, with 4 going to 1 and 0 going to 2. Traced: 1→2→3→4→1, and 0→2.
			if(index!=4&&index!=0){
				index++;
				index%=5;
			}else {
				if(index==0){
					index=2;
				}else{
					index=1;
				}
			}
			buttons[index].OnPress(true);
			SoundFXManager.Play("Button_Select", false);
		}
		if(button ==RaltazoInput.Button.RightArrow||button ==RaltazoInput.Button.RightArrowAxis1||button ==RaltazoInput.Button.LeftArrow||button ==RaltazoInput.Button.LeftArrowAxis1){
			// Left and right only toggle between indices 0 and 1: 1→0, and 0→-1+2=1. On 2–4 only
			// the select sound plays.
			if(index<=1){
				index--;
				if(index<0)index+=2;
				buttons[index ].OnPress(true);	
			}
			SoundFXManager.Play("Button_Select", false);
		}
	}
}
