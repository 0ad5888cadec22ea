/*
 * Power-up that spawns its prefab; it also holds noCooldownTime, default 4.
 */
using UnityEngine;

public class Rage : PowerUp
{
    public GameObject prefab;
	public float noCooldownTime = 4;
    public override void Create(Vector3 position)
    {
        Spawner.Spawn(prefab, position, prefab.transform.rotation);
    }
}
