using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Breaks an object (such as a block of ice that a boss or a quake runs into): the pieces it leaves
/// appear where it stood and the object itself is removed. Pieces are prefabs spawned in place, or
/// children that are detached and shown; both go away after piecesLifetime (0 keeps them).
/// </summary>
public class DestroyLeavingObjects : MonoBehaviour
{
	/// <summary>Prefabs left where the object breaks (shards, a puff of snow...).</summary>
	public List<GameObject> leavingObjects = new List<GameObject>();

	/// <summary>Children (usually hidden) that stay behind in the scene when the object goes.</summary>
	public List<GameObject> leavingChildren = new List<GameObject>();

	public float piecesLifetime = 2f;

	/// <summary>The object removed; empty means this one (set it when the collider is a child).</summary>
	public GameObject objectToDestroy;

	private bool broken;

	public void DestroyObject()
	{
		if (broken)
			return;
		broken = true;
		Debug.Log(name + " breaks");

		Vector3 position = transform.position;
		Quaternion rotation = transform.rotation;

		foreach (GameObject prefab in leavingObjects)
		{
			if (prefab == null)
				continue;
			GameObject piece = Instantiate(prefab, position, rotation * prefab.transform.localRotation) as GameObject;
			RemoveLater(piece);
		}

		foreach (GameObject child in leavingChildren)
		{
			if (child == null)
				continue;
			child.transform.parent = null;
			child.SetActive(true);
			RemoveLater(child);
		}

		Destroy(objectToDestroy != null ? objectToDestroy : gameObject);
	}

	private void RemoveLater(GameObject piece)
	{
		if (piece != null && piecesLifetime > 0f)
			Destroy(piece, piecesLifetime);
	}
}
