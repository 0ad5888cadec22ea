/*
 * The start screen applies saved volume levels when it wakes, then accepts Start/Cross or Enter
 * two seconds after opening. On a first game the press plays the intro video and hides the screen,
 * and AfterIntro runs when the video ends. Otherwise it goes to map selection and calls AfterIntro
 * directly. When the visual scene loads it switches to the HUD and starts the game once resource
 * loading ends.
 */
using UnityEngine;
using System.Collections.Generic;

using Sony.NP;

public class StartScreen : UIScreen {

	public string mainScene;
	public GameObject pressStart;

	public static bool canSignIn;

	public List<UILabel> user;

	private bool canStart;
	private bool firstGame;

	protected override void Awake()
	{
		base.Awake();
		SoundFXManager.SetVolume( SaveGameVita.Instance.saveDataVita.data.volumeFX );
		SoundMusicManager.SetVolume( SaveGameVita.Instance.saveDataVita.data.volumeMusic );
		LockInteraction.SetUnlock();

		if ( VisualSceneLoader.Instance != null )
			VisualSceneLoader.Instance.OnVisualSceneLoaded += OnVisualSceneLoaded;

		if (RaltazoInput.Instance != null)
			RaltazoInput.Instance.OnButtonPress += OnButtonPress;
	}

	void OnDestroy()
	{
		if ( VisualSceneLoader.Instance != null )
			VisualSceneLoader.Instance.OnVisualSceneLoaded -= OnVisualSceneLoaded;

		if (RaltazoInput.Instance != null)
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
	}

	public override void Open()
	{
		base.Open();

		if ( canSignIn && ! User.IsSignedIn )
			User.SignIn();

	    // Read on every Open, so it follows the resumedGame flag as saved at that moment.
	    firstGame = !SaveGameVita.Instance.saveDataVita.data.resumedGame;
		// canStart stays false until EnablePressStart runs, so both KeyboardInput and
		// OnButtonPress ignore input for these two seconds.
		Invoke ( "EnablePressStart", 2f );

		if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
		{
			LanguageSelector.Instance.SetInputs(false);
		}
		else
		{
			LanguageSelector.Instance.SetInputs(true);
		}

	}

	void Update()
	{
		if ( LockInteraction.LockedInput() )
			return;

		KeyboardInput();
	}

	public void EnablePressStart()
	{
		canStart = true;
		pressStart.SetActive(true);
	}

	void OnPress()
	{
		//check if need to load intro
		SoundFXManager.Play("Button_Confirm", false);

		if (firstGame)
		{
			PlatformVideoController.Instance.endVideoCallback = AfterIntro;
			// firstGame is true on this branch, so the second argument is always false.
			PlatformVideoController.Instance.PlayVideo("intro", !firstGame);
			gameObject.SetActive(false);

			// The handler stays on the input event even while the object is inactive, so removing
			// it here keeps further presses from calling OnPress again during the video.
			if (RaltazoInput.Instance != null)
				RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		}
		else
		{
			LoadingTurnOnOff.isFullscreenLoad = true;

			if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
				UIManager.ChangeToScreen ("MapSelection_K", false);
			else
				UIManager.ChangeToScreen ("MapSelection", false);

			AfterIntro();
		}
	}

	void OnButtonPress(RaltazoInput.Button button)
	{
		if ( ! canStart )
			return;

		if ( LockInteraction.LockedInput() )
			return;

		if (button == RaltazoInput.Button.Start || button == RaltazoInput.Button.PS_Cross)
		{
			OnPress();
		}
	}

	void KeyboardInput()
	{
		if ( ! canStart )
			return;

		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Keypad6))
		{
			// Space or Keypad6 flips the stored input mode; true means SetInputs(false). The
			// choice is written at once through AutoSave.
			SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard = !SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard;
			if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
			{
				LanguageSelector.Instance.SetInputs(false);
			}
			else
			{
				LanguageSelector.Instance.SetInputs(true);
			}

			SaveGameVita.Instance.AutoSave(null, false);
			Debug.LogWarning("NEED TO RELOAD INTERFACE");
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			OnPress();
		}
	}

	private void AfterIntro()
	{
		LoadingTurnOnOff.StartLoading();

		if (firstGame)
			LevelParameter.LevelToLoad = 0; // a hard-coded value

		// Keep the stage index in bounds
		int stage = GameProgress.CurrentStageUnlocked;
		// Any unlocked stage at or past StagesTotalCount becomes StagesTotalCount - 1, so the
		// index below is at most StagesTotalCount.
		if (stage >= GameConfig.StagesTotalCount)
			stage = GameConfig.StagesTotalCount - 1;

		UILevelSelection.index = stage + 1; // the next stage to be unlocked
	}

	private void OnVisualSceneLoaded()
	{
		LoadingTurnOnOff.isFullscreenLoad = true;
		VisualSceneLoader.Instance.TurnOnCurve(true);
		// Removed again in OnEndLoading, so each scene load calls InitGame once.
		GeneralResourceLoad.Instance.OnEndLoading += OnEndLoading;

		if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
			UIManager.ChangeToScreen ("HUD_K", false);
		else
			UIManager.ChangeToScreen ("HUD", false);
	}

	private void OnEndLoading()
	{
		GeneralResourceLoad.Instance.OnEndLoading -= OnEndLoading;
		GameCycle.InitGame();
	}
}
