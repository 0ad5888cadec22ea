/*
 * Each time this object is enabled, it calls Reset and then Play(true) on its components.
 */
using UnityEngine;

public class EnableTween : MonoBehaviour
{
	private void OnEnable()
	{
		SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
	}
}
