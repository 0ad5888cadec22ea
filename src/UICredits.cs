using System;
using UnityEngine;

/// <summary>
/// Credits screen: the content scrolls from startY to endY over duration seconds, then
/// OnCreditEnd is raised. Cross, Circle, Start, Return or Escape end it early. Opened from the
/// settings (fromSettings) it goes back to the settings; otherwise the subscriber of OnCreditEnd
/// (the results screen after the last boss) decides where to go.
/// </summary>
public class UICredits : UIScreen
{
	public static bool fromSettings;

	public static event Action OnCreditEnd;

	public Transform content;
	public float startY;
	public float endY;
	public float duration = 30f;

	private float elapsed;
	private bool running;
	private int openedFrame;

	public override void Open()
	{
		elapsed = 0f;
		running = true;
		openedFrame = Time.frameCount;
		MoveContent(0f);
		base.Open();
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
			RaltazoInput.Instance.OnButtonPress += OnButtonPress;
		}
	}

	public override void Close()
	{
		running = false;
		Unhook();
		base.Close();
	}

	public override void Hide()
	{
		running = false;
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

	protected override void Update()
	{
		base.Update();
		if (!running)
		{
			return;
		}
		// Real time, so the credits roll whatever the game's time scale was left at.
		elapsed += Time.unscaledDeltaTime;
		MoveContent(duration > 0f ? elapsed / duration : 1f);
		if (elapsed >= duration)
		{
			EndCredits();
			return;
		}
		if (Time.frameCount != openedFrame
			&& (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape)))
		{
			EndCredits();
		}
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		if (!running || !IsOpen || Time.frameCount == openedFrame || LockInteraction.LockedInput())
		{
			return;
		}
		if (button == RaltazoInput.Button.PS_Cross || button == RaltazoInput.Button.PS_Circle || button == RaltazoInput.Button.Start)
		{
			EndCredits();
		}
	}

	private void MoveContent(float t)
	{
		if (content == null)
		{
			return;
		}
		Vector3 position = content.localPosition;
		position.y = Mathf.Lerp(startY, endY, t);
		content.localPosition = position;
	}

	private void EndCredits()
	{
		if (!running)
		{
			return;
		}
		running = false;
		Debug.Log("Credits ended");
		MoveContent(1f);
		Unhook();

		bool backToSettings = fromSettings;
		fromSettings = false;
		if (OnCreditEnd != null)
		{
			OnCreditEnd();
		}
		if (backToSettings)
		{
			SoundFXManager.Play("Button_Back", false);
			if (UIMapSelect.Instance != null)
			{
				UIMapSelect.Instance.OpenSettings(true);
			}
		}
	}
}
