/*
 * Every time the object is enabled it plays the raise clip once, then 0.28 s later tells the AI it
 * has lost track.
 */
using UnityEngine;

public class MiniUndeadAnimation : BasicAnimation 
{
	public AnimationClip raise;

	override protected void Awake()
	{
		base.Awake();

		animationComponent[raise.name].wrapMode = WrapMode.Once;
	}

	override protected void OnEnable()
	{
		OnRaise();
	}

	protected void OnRaise()
	{
		animationComponent.Play( raise.name );

		Invoke ( "OnDoneRaising", 0.28f );
	}

	protected void OnDoneRaising()
	{
		ai.LostTrack();
	}

}
