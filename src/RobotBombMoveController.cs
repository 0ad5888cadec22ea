/*
 * Launches one bomb a second after each enable and keeps every launched bomb so they can all be
 * removed together. Bombs come from Spawner at bombStartSpot, scaled to 0.8, and after each launch
 * the robot's AI is told it lost track. Disabling within that second cancels the launch, and
 * destroying this object despawns all tracked bombs.
 */
using UnityEngine;
using System.Collections.Generic;

public class RobotBombMoveController : MonoBehaviour {
	public GameObject bomb;
	public Transform bombStartSpot;
    public List<GameObject> spawnedBombs = new List<GameObject>();
    private RobotAI ai;
	
	void Awake () {
		ai = transform.parent.GetComponentInChildren<RobotAI>();
	}
	
	void OnEnable () {
		// spawn a new bomb after the set time
		Invoke( "SpawnBomb", 1f );
	}
	
	void OnDisable () {
		CancelInvoke();
	}

    void OnDestroy()
    {
        DestroyAllBombs();
    }
	
	void SpawnBomb ()
	{
        SoundFXManager.Play("Mecha_Bomb_Attack", false);
		GameObject newBomb = Spawner.Spawn (bomb, bombStartSpot.position, Quaternion.identity);
		newBomb.transform.localScale = new Vector3(0.8f,0.8f,0.8f);

        spawnedBombs.Add(newBomb);
		
		ai.LostTrack();
	}

    public void DestroyAllBombs()
    {
        if (spawnedBombs == null) return;

        foreach (GameObject child in spawnedBombs)
        {
            // Unity's null check skips bombs that are already gone.
            if(child != null) Spawner.Destroy(child);
        }
        spawnedBombs.Clear();
    }
}
