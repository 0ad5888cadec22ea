/*
 * Each time it is enabled, shows the listed objects only if the video controller allows skipping,
 * and hides them otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoCanSkipTurnOffGameobjectInChildren : MonoBehaviour 
{
	public List<GameObject> objects = new List<GameObject>();
	
	void OnEnable()
	{
		bool canSkip = PlatformVideoController.Instance.canSkip;
		
		foreach(GameObject obj in objects)
		{
			obj.SetActive(canSkip);	
		}
	}	
}
