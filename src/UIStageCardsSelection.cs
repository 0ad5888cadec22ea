using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage cards of the level selection, card i for stage i. Each time its screen opens, the
/// cards show the saved stars and crown, and the stages after the furthest unlocked one are
/// greyed. One card is picked at a time (UILevelSelection.index, 1-based): picking another card
/// releases the old one and loads the preview of the new stage. With a cursor the arrows pick
/// (rows of `columns` cards) and Cross plays the picked stage; Return or a "Play" button message
/// play it too, and Circle goes back to the map.
/// </summary>
public class UIStageCardsSelection : MonoBehaviour
{
	public static UIStageCardsSelection Instance { get; private set; }

	public List<UIStageCardsButtonScale> cards;
	public int columns = 5;
	/// <summary>Optional: follows the picked card.</summary>
	public UIScrollBar1 scrollBar;

	private UIStageCardsButtonScale currentCard;
	private int index;
	private UIScreen screen;
	private bool wasOpen;
	private bool loading;
	private int refreshFrame = -1;
	private RaltazoInput hookedInput;

	private void Awake()
	{
		Instance = this;
		for (Transform t = transform; t != null && screen == null; t = t.parent)
		{
			screen = t.GetComponent<UIScreen>();
		}
	}

	private void OnDestroy()
	{
		Unhook();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnEnable()
	{
		// Each level selection (touch and keyboard layouts) has its cards: the shown one answers.
		Instance = this;
		if (hookedInput == null && RaltazoInput.Instance != null)
		{
			hookedInput = RaltazoInput.Instance;
			hookedInput.OnButtonPress += OnButtonPress;
		}
		wasOpen = false;
	}

	private void OnDisable()
	{
		Unhook();
		wasOpen = false;
	}

	private void Unhook()
	{
		if (hookedInput != null)
		{
			hookedInput.OnButtonPress -= OnButtonPress;
			hookedInput = null;
		}
	}

	/// <summary>True while the level selection holding the cards is open (or, with no screen
	/// above it, while the cards are active).</summary>
	private bool IsShown
	{
		get { return screen == null ? isActiveAndEnabled : screen.IsOpen && isActiveAndEnabled; }
	}

	private void Update()
	{
		if (hookedInput == null && RaltazoInput.Instance != null)
		{
			hookedInput = RaltazoInput.Instance;
			hookedInput.OnButtonPress += OnButtonPress;
		}
		bool shown = IsShown;
		if (shown && !wasOpen)
		{
			Refresh();
		}
		wasOpen = shown;
		if (!shown || Time.frameCount == refreshFrame || LockInteraction.LockedInput())
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			PlayStage(index);
		}
	}

	/// <summary>
	/// The furthest stage that can be played (0-based).
	/// </summary>
	private int LastUnlocked
	{
		get { return Mathf.Clamp(GameProgress.CurrentStageUnlocked, 0, Mathf.Max(0, cards.Count - 1)); }
	}

	private void Refresh()
	{
		loading = false;
		refreshFrame = Time.frameCount;
		SaveDataVita.GameProgressionT progression = SaveGameVita.Instance.saveDataVita.data.gameProgression;
		for (int i = 0; i < cards.Count; i++)
		{
			GameProgress.Stage stage = new GameProgress.Stage();
			if (i < progression.stage.Length)
			{
				stage.starCount = progression.stage[i].starsCount;
				stage.flawlessVictory = progression.stage[i].flawlessVictory;
			}
			cards[i].SetEnabled(i <= GameProgress.CurrentStageUnlocked, stage);
		}

		UIButtonScaleSelection.Release(ref currentCard);
		if (cards.Count == 0)
		{
			return;
		}
		index = Mathf.Clamp(UILevelSelection.index - 1, 0, LastUnlocked);
		cards[index].OnPress(true);
	}

	/// <summary>
	/// Picks the card: the previous one is released, and a newly picked stage becomes the
	/// selected one with its preview loaded.
	/// </summary>
	public void UnpressSelectedButton(UIStageCardsButtonScale pButton)
	{
		if (loading || pButton == null)
		{
			return;
		}
		int i = cards.IndexOf(pButton);
		if (i < 0 || i > LastUnlocked)
		{
			return;
		}
		if (currentCard != null && currentCard != pButton)
		{
			currentCard.Unpressed();
		}
		currentCard = pButton;
		index = i;
		if (UILevelSelection.index != i + 1)
		{
			UILevelSelection.index = i + 1;
			PresentationManager.SetSelected(UILevelSelection.index);
			PresentationManager.LoadKrinkles();
		}
		if (scrollBar != null && cards.Count > 1)
		{
			scrollBar.scrollValue = (float)i / (cards.Count - 1);
		}
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		if (!IsShown || loading || Time.frameCount == refreshFrame || LockInteraction.LockedInput())
		{
			return;
		}
		if (button == RaltazoInput.Button.PS_Circle)
		{
			Back();
			return;
		}
		if (!RaltazoInput.useCursor || cards.Count == 0)
		{
			return;
		}
		if (button == RaltazoInput.Button.PS_Cross)
		{
			PlayStage(index);
			return;
		}
		int step = 0;
		if (button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1) step = 1;
		if (button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1) step = -1;
		if (button == RaltazoInput.Button.DownArrow || button == RaltazoInput.Button.DownArrowAxis1) step = columns;
		if (button == RaltazoInput.Button.UpArrow || button == RaltazoInput.Button.UpArrowAxis1) step = -columns;
		if (step == 0)
		{
			return;
		}
		int next = Mathf.Clamp(index + step, 0, LastUnlocked);
		if (next != index)
		{
			SoundFXManager.Play("Button_Select", false);
			cards[next].OnPress(true);
		}
	}

	/// <summary>
	/// Button message of the level selection's play button.
	/// </summary>
	private void Play()
	{
		if (IsShown && !LockInteraction.LockedInput())
		{
			PlayStage(index);
		}
	}

	/// <summary>
	/// Loads the stage as the results screen does: the HUD with a loading screen, and the game
	/// starts when the stage's resources are loaded.
	/// </summary>
	private void PlayStage(int stage)
	{
		if (loading || cards.Count == 0 || stage < 0 || stage > LastUnlocked)
		{
			return;
		}
		loading = true;
		Debug.Log("Stage card " + (stage + 1) + " played");
		SoundFXManager.Play("Button_Confirm", false);
		LevelParameter.LevelToLoad = stage;
		UILevelSelection.index = stage + 1;
		Time.timeScale = 1f;
		GameCycle.UnloadGame();
		Spawner.Clean();
		GameCycle.LoadStage(this);
	}

	private void Back()
	{
		SoundFXManager.Play("Button_Back", false);
		LoadingTurnOnOff.isFullscreenLoad = false;
		UIManager.ChangeToScreen(UIManager.ForLayout("MapSelection"), false);
	}
}
