/*
 * Reacts to an UndergroundAI's events. Burying plays every listed particle system. Raising spawns
 * the hole prefab at the motor's x and z with y forced to 0.5 and no rotation. Walking does
 * nothing, and all three subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndergroundBury : MonoBehaviour 
{
	public UndergroundAI ai;
	public GameObject objectToBury;
	public GameObject SpawnWholePrefab;
	public List<ParticleSystem> Particles = new List<ParticleSystem>();

	void Awake()
	{
        ai.OnWalk += OnWalk;
        ai.OnBury += OnBury;
        ai.OnRaise += OnRaise;
	}

	void OnDestroy()
	{
        ai.OnWalk -= OnWalk;
        ai.OnBury -= OnBury;
        ai.OnRaise -= OnRaise;
    }

    private void OnWalk()
    {

    }

    private void OnBury()
    {
		foreach( ParticleSystem p in Particles )
			p.Play();
    }

    private void OnRaise()
    {
		Vector3 position = ai.motor.cachedTransform.position;
		position.y = 0.5f;
		Spawner.Spawn( SpawnWholePrefab, position, Quaternion.identity );
    }
}
