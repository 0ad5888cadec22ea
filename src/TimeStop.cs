/*
 * Power-up that spawns its prefab and passes its time value, default 20, to the Stop component on
 * the spawned object.
 */
using UnityEngine;

public class TimeStop : PowerUp
{
    public GameObject prefab;
    public float time = 20;
    public override void Create(Vector3 position)
    {
        GameObject curr = Spawner.Spawn(prefab, position, prefab.transform.rotation);
        Stop scriptStop = curr.GetComponent<Stop>();
        scriptStop.time = time;
    }
}
