/*
 * Spawns acid spits on request and tracks them, so they can be cleared with their impact effects
 * when this object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndeadSpitController : MonoBehaviour {
	public GameObject acidSpit;
	public Transform spitSpawner;
	public float spitTime;

    private List<GameObject> spitList = new List<GameObject>();

	void OnDestroy()
	{
        DestroyAllSpits();
	}

	public void OnSpitAttack()
	{
		// Uses the prefab's own rotation, not the spawner's.
		GameObject spit = Instantiate(acidSpit, spitSpawner.position, acidSpit.transform.rotation) as GameObject;
        spitList.Add(spit);
        SoundFXManager.Play("Undead_Spit", false);
	}

    public void DestroyAllSpits()
    {
        if (spitList != null && spitList.Count > 0)
        {
            foreach (GameObject child in spitList)
            {
                // Unity's null check skips spits already destroyed on Ice or Castle. The rest end
                // through SpitCollision, so each leaves an impact effect.
                if (child != null)
                    child.GetComponent<UndeadSpit>().SpitCollision();
            }
            spitList.Clear();
        }
    }
}
