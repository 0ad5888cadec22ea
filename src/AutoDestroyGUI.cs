/*
 * Destroys its whole GameObject once timeSec seconds have passed after Start.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyGUI : MonoBehaviour {

	public float timeSec;

	IEnumerator Start()
	{
		yield return new WaitForSeconds (timeSec);
		Destroy (this.gameObject);
	}
}
