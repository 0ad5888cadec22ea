/*
 * A video button that reports presses to its UIVideoScreen and shows one of three states:
 * selected, unselected or locked. Each state sets the sprites, the label text and whether the
 * collider takes clicks.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIVideoButtonScale : UIButtonScaleSelection
{
	public UIScreen parent;

	public UISprite selectedSprite;

	public UISprite unselectedSprite;

	public UISprite lockedSprite;

	public List<UILabel> labels;

	public string localizationKey;

	/// <summary>
	/// UIVideoScreen compares this id to tell whether a press landed on the button that is already
	/// current.
	/// </summary>
	public int _id;

	public override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if (isPressed)
		{
			// A press (not its release) reports to the screen, which deselects the old button or,
			// if this one was already current, plays its video.
			parent.GetComponent<UIVideoScreen>().UnpressSelectedButton(base.gameObject.GetComponent<UIVideoButtonScale>());
			SoundFXManager.Play("Button_Select", false);
		}
	}

	/// <summary>
	/// The screen calls this on the previously current button when a different one is pressed.
	/// </summary>
	public override void Unpressed()
	{
		base.Unpressed();
		SetNotSelected();
	}

	public void SetNotSelected()
	{
		base.gameObject.GetComponent<BoxCollider>().enabled = true;
		foreach (UILabel label in labels)
		{
			label.text = Localization.Localize(localizationKey);
		}
		selectedSprite.enabled = false;
		unselectedSprite.enabled = true;
		lockedSprite.enabled = false;
	}

	public void SetSelected()
	{
		base.gameObject.GetComponent<BoxCollider>().enabled = true;
		foreach (UILabel label in labels)
		{
			label.text = Localization.Localize(localizationKey);
		}
		selectedSprite.enabled = true;
		unselectedSprite.enabled = false;
		lockedSprite.enabled = false;
	}

	public void SetLocked()
	{
		// Disabling the collider stops clicks on a locked button, and its labels are blanked
		// rather than localized.
		base.gameObject.GetComponent<BoxCollider>().enabled = false;
		foreach (UILabel label in labels)
		{
			label.text = string.Empty;
		}
		selectedSprite.enabled = false;
		unselectedSprite.enabled = false;
		lockedSprite.enabled = true;
	}
}
