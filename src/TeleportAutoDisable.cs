/*
 * Hides its game object one second after each enable, via a delayed Invoke.
 */
using UnityEngine;

public class TeleportAutoDisable : MonoBehaviour
{
	
	void OnEnable()
	{
		Invoke("AutoDisable" , 1);
	}
	
	void AutoDisable()
	{
		gameObject.SetActive(false);
	}
}
