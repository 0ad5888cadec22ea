/*
 * WalkWaterSplash spawns a water splash at the pelvis pose of fx; WalkMud does nothing.
 */
using UnityEngine;


public class FXAnimationWalk : MonoBehaviour 
{
	public KrinkleFX fx;

	public void WalkWaterSplash()
	{
		FXInstanceController.InstanciateWaterWalk( fx.pelvis.position, fx.pelvis.rotation );
	}
	
	public void WalkMud()
	{
	}
}
