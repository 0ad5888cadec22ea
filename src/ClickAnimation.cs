/*
 * Plays a looping walk clip and, on request, a single attack clip that blends back into walking.
 * Awake sets the wrap modes and enabling the object starts the walk. OnWalk and OnAttack are
 * public entry points that only cross-fade clips on the shared Animation component.
 */
using UnityEngine;
using System;

public class ClickAnimation : MonoBehaviour 
{
	#region Public Properties
	// Animations
	public AnimationClip walk;
	public AnimationClip attack;
	#endregion

	#region Fields
	protected Animation animationComponent;
	#endregion

	//--------------------------------------------------------------
	//	First Initializations
	//-------------------------------------------------------------- 
	#region Delegate Subscriptions
	void Awake() 
	{
		animationComponent = GetComponent<Animation>();

		//Animation CLIP WRAP MODE INITIALIZATION
		animationComponent.wrapMode = WrapMode.ClampForever;

		animationComponent[attack.name].wrapMode = WrapMode.Once;
	}
	#endregion

	//--------------------------------------------------------------
	//	Unity Functions
	//--------------------------------------------------------------
	#region Core Events
	void OnEnable()
	{
		OnWalk ();
	}
	#endregion
	
	//--------------------------------------------------------------
	//	Callbacks
	//--------------------------------------------------------------
	#region Callbacks
	public void OnWalk() 
	{
		animationComponent.CrossFade(walk.name);
	}

	public void OnAttack() 
	{
		animationComponent.CrossFade(attack.name);
		// Queued behind the attack, which is set to Once so it ends and lets the walk take over.
		animationComponent.CrossFadeQueued(walk.name);
	}
	#endregion
}
