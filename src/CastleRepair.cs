/*
 * Power-up that spawns its prefab at a position, keeping the prefab's rotation.
 */
using UnityEngine;

public class CastleRepair : PowerUp
{
    public GameObject prefab;
    public override void Create(Vector3 position)
    {
        Spawner.Spawn(prefab, position, prefab.transform.rotation);
    }
}
