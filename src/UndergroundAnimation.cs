/*
 * Drives an underground enemy's animation from its UndergroundAI. A bury event starts a slow drill
 * clip from its first frame. The other methods spawn a short-lived hole, report a finished walk
 * cycle and, when the drill ends, return to walking and tell the AI it is out of the ground.
 */
using UnityEngine;

public class UndergroundAnimation : BasicAnimation 
{
    private UndergroundAI               undergroundAi;
    public AnimationClip                drillAnimationClip;
    public GameObject                   SimpleWhole;

    protected override void Awake()
    {
        base.Awake();
        // The cast requires the base class's ai to be an UndergroundAI.
        undergroundAi           = (UndergroundAI)ai;
        undergroundAi.OnBury    += OnBury;
        undergroundAi.OnRaise   += OnRaise;
    }
	
	protected override void OnDestroy()
    {
        base.OnDestroy();
        undergroundAi.OnBury    -= OnBury;
        undergroundAi.OnRaise   -= OnRaise;
    }
	

    private void OnBury()
    {
         
        this.animationComponent.Stop();
        this.animationComponent.Rewind();
        // Cancels every pending Invoke on this component, not only drill-related ones.
        this.CancelInvoke();

        string drillAnimName = drillAnimationClip.name;
        animationComponent.CrossFade(drillAnimName);
        activeAnimation = animationComponent[drillAnimName];
        activeAnimation.normalizedTime = 0f;
        // At speed 0.02 the drill plays at one fiftieth of its normal rate.
        activeAnimation.speed = 0.02f;
    }


    private void OnRaise()
    {
        
    }
    
    private void WalkAnimationFinished ()
    {
        undergroundAi.CycleCompleted ();
    }

    private void WalkMakeSimpleWhole()
    {
        if (health.Dead)
            return;
        // The hole is placed 0.5 units along z from the motor and removed after one second.
        GameObject hole = Spawner.Spawn(SimpleWhole, undergroundAi.motor.cachedTransform.position + new Vector3(0f, 0f, 0.5f), SimpleWhole.transform.rotation);
        Destroy(hole, 1f);
    }

    private void DrillAnimationEnd()
    {
        // Once health reports death, as in the hole spawn above, nothing here runs.
        if( health.Dead )
            return;

        animationComponent.Stop();
        animationComponent.Rewind();
        OnWalk ();
        undergroundAi.OutOfBury();
    }
}
