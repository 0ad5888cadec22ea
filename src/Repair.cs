/*
 * On each enable, adds repair to the castle's life through RegenerateLife, and does nothing when
 * there is no castle.
 */
using UnityEngine;

public class Repair : MonoBehaviour {
	public float repair		= .25f;
	void OnEnable () {
		Castle targetCastle = GameManager.Castle;
		if(targetCastle == null) {
			return;
		}
		targetCastle.RegenerateLife(repair);
	}
}
