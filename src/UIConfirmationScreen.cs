using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yes/no popup. Config sets the texts and the two answers before the screen is opened. Buttons
/// are picked with a press (or the arrows with a cursor), and a second press on the picked button
/// answers (so does Return); Circle or Escape answer no. The answer runs once, then the popup hides itself unless
/// the answer already changed the screen.
/// </summary>
public class UIConfirmationScreen : UIScreen
{
	public List<UILabel> messageLabels;
	public List<UILabel> titleLabels;
	/// <summary>Button _id 0 answers yes, 1 answers no.</summary>
	public List<UIConfirmationButtonScale> buttons;
	/// <summary>Index in buttons picked when the popup opens in cursor mode.</summary>
	public int defaultIndex = 1;

	private static string message = string.Empty;
	private static string title = string.Empty;
	private static Action onYes;
	private static Action onNo;

	private UIConfirmationButtonScale currentButton;
	private int index;
	private bool answered;
	private int openedFrame;
	private bool returnPressed;

	public static void Config(string message, string title, Action onYes, Action onNo)
	{
		UIConfirmationScreen.message = message ?? string.Empty;
		UIConfirmationScreen.title = title ?? string.Empty;
		UIConfirmationScreen.onYes = onYes;
		UIConfirmationScreen.onNo = onNo;
	}

	public override void Open()
	{
		answered = false;
		returnPressed = false;
		openedFrame = Time.frameCount;
		// A button left picked by the last question must not count as a first press now.
		UIButtonScaleSelection.Release(ref currentButton);
		foreach (UILabel label in messageLabels)
		{
			label.text = message;
		}
		foreach (UILabel label in titleLabels)
		{
			label.text = title;
		}

		base.Open();

		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
			RaltazoInput.Instance.OnButtonPress += OnButtonPress;
		}
		index = Mathf.Clamp(defaultIndex, 0, Mathf.Max(0, buttons.Count - 1));
		if (RaltazoInput.useCursor && buttons.Count > 0)
		{
			buttons[index].OnPress(true);
		}
	}

	public override void Close()
	{
		Unhook();
		base.Close();
	}

	public override void Hide()
	{
		Unhook();
		base.Hide();
	}

	private void OnDestroy()
	{
		Unhook();
	}

	private void Unhook()
	{
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		}
	}

	/// <summary>
	/// Picks pButton; pressing the picked button again answers with it.
	/// </summary>
	public void UnpressSelectedButton(UIConfirmationButtonScale pButton)
	{
		if (answered || pButton == null)
		{
			return;
		}
		if (UIButtonScaleSelection.Pick(ref currentButton, pButton, b => b._id, buttons, ref index))
		{
			Answer(pButton._id == 0);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (!IsOpen || answered || Time.frameCount == openedFrame)
		{
			return;
		}
		// Return answers on its release, and only for a press made while the popup is open: a
		// screen under it that reads the held key then cannot take the same press again.
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			returnPressed = true;
		}
		else if (returnPressed && (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)))
		{
			returnPressed = false;
			OnButtonPress(RaltazoInput.Button.PS_Cross);
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButtonPress(RaltazoInput.Button.PS_Circle);
		}
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		if (!IsOpen || answered || Time.frameCount == openedFrame || LockInteraction.LockedInput())
		{
			return;
		}
		if (button == RaltazoInput.Button.PS_Circle)
		{
			Answer(false);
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
		if (buttons.Count == 0)
		{
			return;
		}
		if (button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1)
		{
			UIButtonScaleSelection.PressNext(buttons, ref index, 1);
		}
		if (button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1)
		{
			UIButtonScaleSelection.PressNext(buttons, ref index, -1);
		}
	}

	private void Answer(bool yes)
	{
		if (answered)
		{
			return;
		}
		answered = true;
		Debug.Log("Confirm " + (yes ? "yes" : "no") + ": " + message);
		Unhook();
		Action answer = yes ? onYes : onNo;
		onYes = null;
		onNo = null;
		UIButtonScaleSelection.Release(ref currentButton);
		if (answer != null)
		{
			answer();
		}
		// An answer that opened another screen has closed this one already.
		if (isOpen)
		{
			Hide();
		}
	}
}
