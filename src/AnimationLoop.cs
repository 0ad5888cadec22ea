/*
 * On start, makes this object's Animation component loop its clips.
 */
using UnityEngine;

public class AnimationLoop : MonoBehaviour {
	private void Start() {
		Animation animation = this.transform.GetComponent<Animation>();
		animation.wrapMode = WrapMode.Loop;
	}
}
