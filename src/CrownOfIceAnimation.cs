/*
 * Sets the "finished" bool on the object's Animator when PlayExit is called.
 */
using UnityEngine;

public class CrownOfIceAnimation : MonoBehaviour {

	private Animator iceAnim;

	void Awake () {
		iceAnim = GetComponent<Animator>();
	}

	public void PlayExit () {
		iceAnim.SetBool("finished", true);
	}

}
