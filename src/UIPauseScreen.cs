using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pause popup over the HUD. Start (or Escape) during a stage pauses: GameCycle.paused is set
/// and time stops; the popup opens over the HUD. Its buttons, by _id: 0 resume, 1 retry the
/// stage, 2 help, 3 level selection. A press picks a button and a second press on it runs it;
/// with a cursor Up/Down pick and Cross runs. Start or Circle resume.
/// </summary>
public class UIPauseScreen : UIScreen
{
	public static UIPauseScreen Instance { get; private set; }

	public List<UIPauseButtonScale> buttons;
	public string helpScreen = "Help";

	private UIPauseButtonScale currentButton;
	private Action[] actionArray;
	private int index;
	private bool acting;
	private int openedFrame = -1;
	private float timeScaleBeforePause = 1f;
	private RaltazoInput hookedInput;

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
		// Order must match the button ids.
		actionArray = new Action[] { Resume, Retry, Help, LevelSelect };
		GameCycle.OnGameInit += HookInput;
		HookInput();
	}

	private void OnDestroy()
	{
		GameCycle.OnGameInit -= HookInput;
		if (hookedInput != null)
		{
			hookedInput.OnButtonPress -= OnButtonPress;
			hookedInput = null;
		}
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The pause key is listened to while the popup is closed too, so the hook is kept from Awake
	/// (and made again once the input exists when a stage starts).
	/// </summary>
	private void HookInput()
	{
		RaltazoInput input = RaltazoInput.Instance;
		if (input == null || input == hookedInput)
		{
			return;
		}
		if (hookedInput != null)
		{
			hookedInput.OnButtonPress -= OnButtonPress;
		}
		hookedInput = input;
		hookedInput.OnButtonPress += OnButtonPress;
	}

	public override void Open()
	{
		openedFrame = Time.frameCount;
		acting = false;
		// Opened by the screen manager as well (coming back from the help): the game stays paused.
		if (!GameCycle.paused)
		{
			PauseGame();
		}
		HookInput();
		UIButtonScaleSelection.Release(ref currentButton);
		base.Open();
		if (UIHudNew.Instance != null)
		{
			UIHudNew.Instance.ShowPanel(true);
		}
		index = 0;
		if (RaltazoInput.useCursor && buttons.Count > 0)
		{
			buttons[index].OnPress(true);
		}
	}

	/// <summary>
	/// Pauses the stage and opens the popup over the HUD. Also reachable by message (a HUD pause
	/// button).
	/// </summary>
	private void Pause()
	{
		if (!CanPause())
		{
			return;
		}
		Debug.Log("Pause");
		SoundFXManager.Play("Button_Confirm", false);
		PauseGame();
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(gameObject.name, true);
	}

	private bool CanPause()
	{
		return GameCycle.playing && !GameCycle.paused && !IsOpen && TutorialManager.CurrentTutorial == null;
	}

	private void PauseGame()
	{
		timeScaleBeforePause = Time.timeScale > 0f ? Time.timeScale : 1f;
		GameCycle.paused = true;
		Time.timeScale = 0f;
	}

	private void ResumeGame()
	{
		GameCycle.paused = false;
		Time.timeScale = timeScaleBeforePause;
	}

	public void UnpressSelectedButton(UIPauseButtonScale pButton)
	{
		if (acting || pButton == null)
		{
			return;
		}
		if (UIButtonScaleSelection.Pick(ref currentButton, pButton, b => b._id, buttons, ref index)
			&& pButton._id >= 0 && pButton._id < actionArray.Length)
		{
			actionArray[pButton._id]();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (LockInteraction.LockedInput() || Time.frameCount == openedFrame)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (IsOpen)
			{
				Resume();
			}
			else
			{
				Pause();
			}
		}
		else if (IsOpen && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && currentButton != null)
		{
			UnpressSelectedButton(currentButton);
		}
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		// The event that opened the popup (or brought it back from the help) is not taken again.
		if (LockInteraction.LockedInput() || Time.frameCount == openedFrame)
		{
			return;
		}
		if (!IsOpen)
		{
			if (button == RaltazoInput.Button.Start)
			{
				Pause();
			}
			return;
		}
		if (acting)
		{
			return;
		}
		if (button == RaltazoInput.Button.Start || button == RaltazoInput.Button.PS_Circle)
		{
			Resume();
			return;
		}
		if (button == RaltazoInput.Button.PS_Cross)
		{
			if (currentButton != null)
			{
				UnpressSelectedButton(currentButton);
			}
			return;
		}
		if (!RaltazoInput.useCursor || buttons.Count == 0)
		{
			return;
		}
		if (button == RaltazoInput.Button.DownArrow || button == RaltazoInput.Button.DownArrowAxis1)
		{
			UIButtonScaleSelection.PressNext(buttons, ref index, 1);
		}
		if (button == RaltazoInput.Button.UpArrow || button == RaltazoInput.Button.UpArrowAxis1)
		{
			UIButtonScaleSelection.PressNext(buttons, ref index, -1);
		}
	}

	/// <summary>
	/// Back to the HUD, which stayed open under the popup; no loading.
	/// </summary>
	private void Resume()
	{
		if (!StartAction(IsOpen, "resume", "Button_Back"))
		{
			return;
		}
		ResumeGame();
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(UIManager.ForLayout("HUD"), false);
	}

	/// <summary>
	/// Restarts the stage as the results screen does: unload, then the HUD with a loading screen,
	/// and the game starts when the stage's resources are loaded.
	/// </summary>
	private void Retry()
	{
		if (!StartAction(!LockInteraction.LockedInput(), "retry", "Button_Confirm"))
		{
			return;
		}
		ResumeGame();
		Time.timeScale = 1f;
		UnloadStage();
		GameCycle.LoadStage(this);
	}

	/// <summary>
	/// The help with the topics met so far; it comes back to this popup and the game stays
	/// paused meanwhile.
	/// </summary>
	private void Help()
	{
		if (!StartAction(!LockInteraction.LockedInput(), "help", "Button_Confirm"))
		{
			return;
		}
		UIHelpScreen.returnScreen = gameObject.name;
		UIHelpScreen.initGame = false;
		UIHelpScreen.SetContentByWave();
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(helpScreen, false);
	}

	/// <summary>
	/// Leaves the stage for the level selection, as the results screen does.
	/// </summary>
	private void LevelSelect()
	{
		if (!StartAction(!LockInteraction.LockedInput(), "level select", "Button_Back"))
		{
			return;
		}
		ResumeGame();
		Time.timeScale = 1f;
		// Back to the HUD first, so that the change below closes it with the popup gone.
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(UIManager.ForLayout("HUD"), false);

		UnloadStage();

		LoadingTurnOnOff.isFullscreenLoad = true;
		UIManager.ChangeToScreen(UIManager.ForLayout("LevelSelection"), false);
	}

	/// <summary>
	/// Starts a button's action when no action has started yet and allowed holds: logs it and
	/// plays its sound. False when the action must not run.
	/// </summary>
	private bool StartAction(bool allowed, string name, string sound)
	{
		if (acting || !allowed)
		{
			return false;
		}
		acting = true;
		Debug.Log("Pause: " + name);
		SoundFXManager.Play(sound, false);
		return true;
	}

	private void UnloadStage()
	{
		GameCycle.UnloadGame();
		Spawner.Clean();
		SoundMusicManager.Stop();
		SoundFXManager.StopAll();
	}
}
