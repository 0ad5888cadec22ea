using UnityEngine;

/// <summary>
/// Removes an object from the stage when its owner is done with it (e.g. a broken barrier after
/// its death effect). A krinkle root is removed as a krinkle (its squad is told); anything else
/// goes back to the pool or is destroyed.
/// </summary>
public class DestroyObject : MonoBehaviour
{
	/// <summary>The object to remove; this object's root when not set.</summary>
	public GameObject target;

	public void Destroy()
	{
		GameObject go = target != null ? target : transform.root.gameObject;
		if (go != null && go.activeInHierarchy) Krinkle.Remove(go);
	}
}
