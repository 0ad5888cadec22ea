using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map: the main menu between the stages. Its buttons lead to the level selection, the
/// workshop (or the gem gate preview while it is shut), the help topics, the video gallery and
/// the settings. Buttons send their action by message (a UIButtonMessage with the action as
/// function name); with a cursor the arrows pick an option and Cross (or Return) runs it. The
/// settings and their sub-screens (credits, confirmation, screen adjustment) open over the map
/// as a secondary layer, during which the map takes no input.
/// </summary>
public class UIMapSelect : UIScreen
{
	[Serializable]
	public class MapOption
	{
		public UIButtonScaleSelection button;
		/// <summary>One of: Play, Workshop, Help, Videos, Settings.</summary>
		public string action;
	}

	public static UIMapSelect Instance { get; private set; }

	/// <summary>True while the settings or one of their sub-screens is open over the map.</summary>
	public bool secondaryLayer;

	public List<MapOption> options = new List<MapOption>();
	public string settingsScreen = "Settings";
	public string helpScreen = "Help";
	public string videoScreen = "Videos";

	private int index;
	private int openedFrame;

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	private void OnDestroy()
	{
		Unhook();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public override void Open()
	{
		// The touch and keyboard layouts have a map each: the one shown is the one asked.
		Instance = this;
		openedFrame = Time.frameCount;
		base.Open();
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
			RaltazoInput.Instance.OnButtonPress += OnButtonPress;
		}
		HighlightOption();
	}

	public override void Close()
	{
		Unhook();
		secondaryLayer = false;
		base.Close();
	}

	public override void Hide()
	{
		Unhook();
		base.Hide();
	}

	private void Unhook()
	{
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		}
	}

	/// <summary>
	/// Opens the settings over the map. returning is true when coming back from a settings
	/// sub-screen (credits, confirmation, screen adjustment): the settings then replace it, and
	/// any of those sub-screens still open under it is closed (a confirmed screen adjustment is
	/// saved by its Close).
	/// </summary>
	public void OpenSettings(bool returning)
	{
		secondaryLayer = true;
		LoadingTurnOnOff.isFullscreenLoad = false;
		if (!returning)
		{
			SoundFXManager.Play("Button_Confirm", false);
			UIManager.ChangeToScreen(settingsScreen, true);
			return;
		}
		UIManager.ChangeToScreen(settingsScreen, false);
		foreach (UIScreen screen in (UIScreen[])FindObjectsOfType(typeof(UIScreen)))
		{
			if (screen.IsOpen && (screen is UIScreenResolution || screen is UICredits || screen is UIConfirmationScreen))
			{
				screen.Close();
			}
		}
	}

	/// <summary>
	/// Lays the map's edge items out again with the saved screen displacement (it may have been
	/// changed under the settings) and highlights the picked option again.
	/// </summary>
	public void AjustLayout()
	{
		if (interfaceAjustbleItems != null && interfaceAjustbleItems.Count > 0 && ajustbleItemsInitPosition != null)
		{
			AjustInterfaceWithInitialDisplacement();
		}
		HighlightOption();
	}

	protected override void Update()
	{
		base.Update();
		if (!IsOpen || secondaryLayer || Time.frameCount == openedFrame || LockInteraction.LockedInput())
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			OnButtonPress(RaltazoInput.Button.PS_Cross);
		}
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		if (!IsOpen || secondaryLayer || Time.frameCount == openedFrame || LockInteraction.LockedInput())
		{
			return;
		}
		if (!RaltazoInput.useCursor || options.Count == 0)
		{
			return;
		}
		if (button == RaltazoInput.Button.PS_Cross)
		{
			RunAction(options[index].action);
			return;
		}
		int step = 0;
		if (button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1
			|| button == RaltazoInput.Button.DownArrow || button == RaltazoInput.Button.DownArrowAxis1)
		{
			step = 1;
		}
		if (button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1
			|| button == RaltazoInput.Button.UpArrow || button == RaltazoInput.Button.UpArrowAxis1)
		{
			step = -1;
		}
		if (step == 0)
		{
			return;
		}
		UIButtonScaleSelection previous = options[index].button;
		index = (index + step + options.Count) % options.Count;
		if (previous != null && previous != options[index].button)
		{
			previous.Unpressed();
		}
		SoundFXManager.Play("Button_Select", false);
		HighlightOption();
	}

	private void HighlightOption()
	{
		if (!RaltazoInput.useCursor || options.Count == 0)
		{
			return;
		}
		index = Mathf.Clamp(index, 0, options.Count - 1);
		if (options[index].button != null && options[index].button.gameObject.activeInHierarchy)
		{
			options[index].button.OnPress(true);
		}
	}

	private void RunAction(string action)
	{
		switch (action)
		{
			case "Play": Play(); break;
			case "Workshop": Workshop(); break;
			case "Help": Help(); break;
			case "Videos": Videos(); break;
			case "Settings": Settings(); break;
		}
	}

	private bool CanAct(string action)
	{
		if (!IsOpen || secondaryLayer || LockInteraction.LockedInput())
		{
			return false;
		}
		Debug.Log("Map: " + action);
		return true;
	}

	// The actions, reached by button message or by Cross on the picked option.

	private void Play()
	{
		if (!CanAct("Play"))
		{
			return;
		}
		SoundFXManager.Play("Button_Confirm", false);
		PresentationManager.SetSelected(UILevelSelection.index);
		if (VisualSceneLoader.Instance != null)
		{
			VisualSceneLoader.Instance.TurnOnCurve(false);
		}
		PresentationManager.LoadKrinkles();
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(UIManager.ForLayout("LevelSelection"), false);
	}

	/// <summary>
	/// The workshop opens once its gate is open (10 gems); before that the gate shows the gems.
	/// </summary>
	private void Workshop()
	{
		if (!CanAct("Workshop"))
		{
			return;
		}
		SoundFXManager.Play("Button_Confirm", false);
		LoadingTurnOnOff.isFullscreenLoad = false;
		if (UINamespace.Workshop.Gems >= 10)
		{
			UIWorkshop.returnScreen = UIManager.ForLayout("MapSelection");
			UIManager.ChangeToScreen("Workshop", false);
		}
		else
		{
			UIResultGateNear.backAction = UIManager.ForLayout("MapSelection");
			UIManager.ChangeToScreen("GameResultsGateNear", false);
		}
	}

	/// <summary>
	/// Help with the topics met so far.
	/// </summary>
	private void Help()
	{
		if (!CanAct("Help"))
		{
			return;
		}
		SoundFXManager.Play("Button_Confirm", false);
		UIHelpScreen.returnScreen = UIManager.ForLayout("MapSelection");
		UIHelpScreen.initGame = false;
		UIHelpScreen.SetContentByWave();
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(helpScreen, false);
	}

	private void Videos()
	{
		if (!CanAct("Videos"))
		{
			return;
		}
		SoundFXManager.Play("Button_Confirm", false);
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(videoScreen, false);
	}

	private void Settings()
	{
		if (!CanAct("Settings"))
		{
			return;
		}
		OpenSettings(false);
	}
}
