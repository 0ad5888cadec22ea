/*
 * Animates a destructible barrier through three meshes (barrier, barrierb, broken) driven by its
 * Health events. Enabling resets the meshes and shows the spawn effect for two seconds. Each
 * damage event may move the mesh stage forward and, if no clip is playing, plays a random hit clip
 * with a timed hit effect. Death shows the broken mesh and the death effect, then removes the
 * object through DestroyObject after 0.9 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarrierAnimation : MonoBehaviour
{
    public Health health;
    public DestroyObject destroyObject;

    public List<AnimationClip> hits;

    public MeshRenderer barrier;
    public MeshRenderer barrierb;
    public MeshRenderer broken;

    public GameObject spawnEffect;
    public GameObject hitEffect;
    public GameObject deathEffect;
    
    private Animation animationComponent;

    void Awake ()
	{
        animationComponent = GetComponent<Animation>();
        animationComponent.wrapMode = WrapMode.Once;

        foreach (var hit in hits)
			animationComponent[hit.name].wrapMode = WrapMode.Once;

        health.OnDamage += OnDamage;
        health.OnDeath += OnDeath;
    }

	void OnEnable ()
	{
        spawnEffect.SetActive(false);
        hitEffect.SetActive(false);
        deathEffect.SetActive(false);

        barrier.enabled = true;
        barrierb.enabled = false;
        broken.enabled = false;

        StartCoroutine(ActivateTimedEffect(spawnEffect, 2));
    }

    void OnDestroy()
	{
        health.OnDamage -= OnDamage;
        health.OnDeath -= OnDeath;
    }
	
	private void OnDeath(Damage damage)
	{
        StartCoroutine(ActivateTimedEffect(deathEffect, 0.9f));
        StartCoroutine(Destroy(0.9f));

        broken.enabled = true;

        barrier.enabled = false;
        barrierb.enabled = false;
    }

    private void OnDamage(Damage damage)
	{
        // Stages advance at most one step per damage event and only forward. With MaxLife 100, a
        // hit down to 60 swaps barrier for barrierb, and a later hit below 33 swaps barrierb for
        // broken. A single hit from 100 to 20 only reaches barrierb, because the first branch
        // matches first.
        if (health.Life < (health.MaxLife * 0.66f) && barrier.enabled)
		{
            barrier.enabled = false;
            barrierb.enabled = true;
            broken.enabled = false;
        }
		else if (health.Life < (health.MaxLife * 0.33f) && barrierb.enabled)
		{
            barrier.enabled = false;
            barrierb.enabled = false;
            broken.enabled = true;
        }

        // A hit that arrives while any clip is still playing can still change the meshes, but it
        // gets no new hit clip or hit effect.
        if (this.animationComponent.isPlaying)
            return;

        string animation = Pick(hits);

        animationComponent.Play(animation, PlayMode.StopAll);

        StartCoroutine(ActivateTimedEffect(hitEffect, 0.9f));
    }

    private IEnumerator ActivateTimedEffect(GameObject effect, float time)
	{
        effect.SetActive(true);

        yield return new WaitForSeconds(time);

        effect.SetActive(false);

        this.StopCoroutine("ActivateTimedEffect");
    }

    private IEnumerator Destroy(float time)
	{
        yield return new WaitForSeconds(time);

        this.destroyObject.Destroy();
    }
	
    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so every clip in the list can be
    /// picked; an empty list makes the index access throw.
    /// </summary>
    private static string Pick(List<AnimationClip> animations)
	{
        int index = UnityEngine.Random.Range(0, animations.Count);

        return animations[index].name;
    }
}
