/*
 * Runs the video gallery screen, deciding on each Open which buttons are unlocked from game
 * progress. It then moves a selection among them with arrows or pad input and plays a video when
 * its button is confirmed a second time. Keys polled in Update and RaltazoInput's OnButtonPress
 * event both feed OnButtonPress. Selecting goes through each button's OnPress, which calls back
 * into UnpressSelectedButton, so currentButton is shared with the buttons. PlayVideo sets
 * lockInput and AfterVideo clears it, so input is ignored while a video runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIVideoScreen : UIScreen
{
	/// <summary>
	/// SetAvailableVideos reads entries 0 to 3 directly, so this list needs at least four buttons.
	/// </summary>
	public List<UIVideoButtonScale> m_buttonsList;

	private UIVideoButtonScale currentButton;

	/// <summary>
	/// Holds only the unlocked buttons, in m_buttonsList order, and arrow navigation wraps over it.
	/// </summary>
	private List<UIVideoButtonScale> currentButtonsList;

	/// <summary>
	/// Indexes currentButtonsList and is not reset on Open, so it carries over between openings.
	/// </summary>
	private int indexList;

	private bool lockInput;

	protected override void Awake()
	{
		base.Awake();
	}

	private void OnDestroy()
	{
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			OnButtonPress(RaltazoInput.Button.PS_Cross);
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			OnButtonPress(RaltazoInput.Button.LeftArrow);
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			OnButtonPress(RaltazoInput.Button.RightArrow);
		}
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			OnButtonPress(RaltazoInput.Button.UpArrow);
		}
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			OnButtonPress(RaltazoInput.Button.DownArrow);
		}
	}

	public override void Open()
	{
		SetAvailableVideos();
		lockInput = false;
		// With cursor navigation, pressing the button at indexList gives the screen a highlighted
		// button when it opens.
		if (RaltazoInput.useCursor && currentButtonsList.Count > 0)
		{
			currentButtonsList[indexList].OnPress(true);
		}
		RaltazoInput.Instance.OnButtonPress += OnButtonPress;
		base.Open();
	}

	/// <summary>
	/// A first press with no current button only selects. A press on another button unselects the
	/// old one, and a press on the current button plays its video.
	/// </summary>
	public void UnpressSelectedButton(UIVideoButtonScale pButton)
	{
		if (currentButton != null)
		{
			if (pButton._id != currentButton._id)
			{
				currentButton.Unpressed();
			}
			else
			{
				PlayVideo(pButton.gameObject);
			}
		}
		currentButton = pButton;
		currentButton.SetSelected();
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		if (LockInteraction.LockedInput() || lockInput || VideoController.IsPlaying)
		{
			return;
		}
		if (IsOpen)
		{
			if (button == RaltazoInput.Button.PS_Circle)
			{
				CloseButton();
			}
			// Without cursor navigation, only Circle is handled here.
			if (!RaltazoInput.useCursor)
			{
				return;
			}
			if (button == RaltazoInput.Button.PS_Cross)
			{
				// Cross re-presses the current button, and because the ids match, its video plays.
				UnpressSelectedButton(currentButton);
			}
			// Left and right need at least two buttons, and up and down below need three.
			if (currentButtonsList.Count <= 1)
			{
				return;
			}
			if ((button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1) && currentButtonsList.Count > 0)
			{
				// This wraps around, so with 3 buttons index 0 goes to -1 and then to 2.
				indexList--;
				if (indexList < 0)
				{
					indexList += currentButtonsList.Count;
				}
				currentButtonsList[indexList].OnPress(true);
			}
			if ((button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1) && currentButtonsList.Count > 0)
			{
				indexList++;
				// With 3 buttons, index 2 goes to 3 % 3 = 0.
				indexList %= currentButtonsList.Count;
				currentButtonsList[indexList].OnPress(true);
			}
			if (currentButtonsList.Count <= 2)
			{
				return;
			}
			if ((button == RaltazoInput.Button.DownArrow || button == RaltazoInput.Button.DownArrowAxis1) && currentButtonsList.Count > 0)
			{
				// Down steps two places forward with wrapping, so with 4 buttons index 3 goes to 5
				// % 4 = 1.
				indexList += 2;
				indexList %= currentButtonsList.Count;
				currentButtonsList[indexList].OnPress(true);
			}
			if ((button == RaltazoInput.Button.UpArrow || button == RaltazoInput.Button.UpArrowAxis1) && currentButtonsList.Count > 0)
			{
				// With 3 buttons, index 1 goes to -1 and then to 2.
				indexList -= 2;
				if (indexList < 0)
				{
					indexList += currentButtonsList.Count;
				}
				currentButtonsList[indexList].OnPress(true);
			}
		}
	}

	private void PlayVideo(GameObject button)
	{
		// Button objects must be named "video" plus a number, so "video3" gives 3, and int.Parse
		// throws on any other name.
		int videoNumber = int.Parse(button.name.Replace("video", string.Empty));
		string movie = string.Empty;
		// Input stays blocked until the end callback runs AfterVideo.
		lockInput = true;
		switch (videoNumber)
		{
		case 1:
			movie = "intro";
			break;
		case 2:
			movie = "castleFinish";
			break;
		case 3:
			movie = "swampFinish";
			break;
		case 4:
			movie = "forestFinish";
			break;
		}
		// The callback is set before playback starts so it is in place when the video ends.
		PlatformVideoController.Instance.endVideoCallback = AfterVideo;
		PlatformVideoController.Instance.PlayVideo(movie, true);
	}

	private void AfterVideo()
	{
		lockInput = false;
		LoadingTurnOnOff.FinishLoading();
	}

	public void CloseButton()
	{
		if (!LockInteraction.LockedInput())
		{
			SoundFXManager.Play("Button_Back", false);
			// Returns to the map selection screen matching the saved keyboard setting.
			if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
			{
				UIManager.ChangeToScreen("MapSelection_K", false);
			}
			else
			{
				UIManager.ChangeToScreen("MapSelection", false);
			}
		}
	}

	/// <summary>
	/// The list is rebuilt on every Open. Buttons 0, 1 and 2 unlock at stage 0 or higher, above 19
	/// and above 39, and button 3 unlocks on kingDefeated instead. For example, stage 25 without
	/// the king defeated unlocks buttons 0 and 1 only.
	/// </summary>
	private void SetAvailableVideos()
	{
		currentButtonsList = new List<UIVideoButtonScale>();
		int currentStageUnlocked = GameProgress.CurrentStageUnlocked;
		if (currentStageUnlocked >= 0)
		{
			currentButtonsList.Add(m_buttonsList[0]);
			m_buttonsList[0].SetNotSelected();
		}
		else
		{
			m_buttonsList[0].SetLocked();
		}
		if (currentStageUnlocked > 19)
		{
			currentButtonsList.Add(m_buttonsList[1]);
			m_buttonsList[1].SetNotSelected();
		}
		else
		{
			m_buttonsList[1].SetLocked();
		}
		if (currentStageUnlocked > 39)
		{
			currentButtonsList.Add(m_buttonsList[2]);
			m_buttonsList[2].SetNotSelected();
		}
		else
		{
			m_buttonsList[2].SetLocked();
		}
		if (SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.kingDefeated)
		{
			currentButtonsList.Add(m_buttonsList[3]);
			m_buttonsList[3].SetNotSelected();
		}
		else
		{
			m_buttonsList[3].SetLocked();
		}
	}
}
