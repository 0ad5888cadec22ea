/*
 * On a signal, spawns the assigned prefab at this object's position with no rotation, or logs an
 * error if no prefab is set.
 */
using UnityEngine;

public class PickUp : MonoBehaviour 
{
	public GameObject prefab;
	public void OnSignal()
	{
		if(prefab == null) {
			Debug.LogError("Null prefab.");
			return;
		}
		Spawner.Spawn(prefab, transform.position, Quaternion.identity);
	}
}
