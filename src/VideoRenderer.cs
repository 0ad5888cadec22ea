/*
 * While enabled, stops music and effects and forces the loading screen every frame, and on disable
 * restores the menu music and hides that screen.
 */
using UnityEngine;

public class VideoRenderer : MonoBehaviour 
{
	void OnEnable()
	{
		SoundMusicManager.Stop();	
		SoundFXManager.StopAll();
	}
	
	void OnDisable()
	{
		SoundMusicManager.Play("MusicMenu");
		LoadingTurnOnOff.Instance.TurnOffShowForced();
	}
	
	void Update () 
	{
	    LoadingTurnOnOff.Instance.ForceShowLoadingScreen();
	}
}
