using UnityEngine;

/// <summary>
/// Plays sounds (SoundFXManager ids) when its object is enabled and disabled; a continuous sound
/// plays while the object is enabled.
/// </summary>
public class SoundPlayOnEvent : MonoBehaviour
{
	public string onEnableSound;
	public string onDisableSound;
	public string continuousSound;

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(onEnableSound)) SoundFXManager.Play(onEnableSound, false);
		if (!string.IsNullOrEmpty(continuousSound)) SoundFXManager.PlayContinuous(continuousSound);
	}

	void OnDisable()
	{
		if (!string.IsNullOrEmpty(continuousSound)) SoundFXManager.StopContinuous(continuousSound);
		if (!string.IsNullOrEmpty(onDisableSound)) SoundFXManager.Play(onDisableSound, false);
	}
}
