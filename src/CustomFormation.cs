/*
 * Formation built from hand-placed spots stored in its data. Init aligns those spots, moves them
 * to the spawn depth and spawns one inactive enemy per spot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomFormation : Formation {
    
    public override Formation.Data Info {
        get {
            return data;
        }
        set {
            data = value;
            // This list is the data's own list, so Align and the z shift in Init move the data's
            // Spot objects as well.
            spots = data.spots;
        }
    }
    
    
    public override List<GameObject> Init() {
        alignment.Align(spots);
        foreach (Spot spot in spots) {
            spot.position.z += data.SpawnBounds.center.z;
        }
        
        List<GameObject> list = new List<GameObject>();
        foreach (Spot spot in spots) {
            GameObject enemy = Spawner.Spawn(spot.prefab, spot.position, Quaternion.identity);
            enemy.SetActive(false);
            list.Add(enemy);
        }
        return list;
    }
}
