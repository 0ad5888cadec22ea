/*
 * Extends the base enemy animation with a one-shot teleport clip. The BlinkAI teleport event plays
 * the clip, and TeleportAnimationFinished asks the AI to carry out the teleport.
 */
using UnityEngine;

public class BlinkAnimation : BasicAnimation
{
    public AnimationClip teleport;

    public GameObject teleportParticle;

    private BlinkAI blinkAi;

    protected override void Awake ()
	{
		base.Awake();

        this.animationComponent[teleport.name].wrapMode = WrapMode.Once;

        // The cast throws unless the inherited ai field holds a BlinkAI.
        this.blinkAi = (BlinkAI)this.ai;
        this.blinkAi.OnTeleport += OnTeleport;
    }

    protected override void OnDestroy ()
	{
		base.OnDestroy();
		
        this.blinkAi.OnTeleport -= OnTeleport;
    }

    protected void OnTeleport ()
	{
		this.animationComponent.Play(this.teleport.name);
	}

	protected void EnableTeleportParticle ()
	{
		this.teleportParticle.SetActive(true);
	}
	
	protected void TeleportAnimationFinished()
	{
        this.blinkAi.TeleportAction();
	}
}
