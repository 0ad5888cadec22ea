/*
 * Clips play once by default while the standing clip loops; OnTap cross-fades to the pressed clip.
 */
using UnityEngine;

public class PowerUpAnimation : MonoBehaviour 
{
	public AnimationClip standing;
	public AnimationClip pressed;

	Animation animationComponent;

	void Awake()
	{
		animationComponent = GetComponent<Animation>();
		animationComponent.wrapMode = WrapMode.Once;
		animationComponent[standing.name].wrapMode = WrapMode.Loop;
	}
	
	void OnTap()
	{
		animationComponent.CrossFade(pressed.name);
	}
}
