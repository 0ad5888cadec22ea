/*
 * Formation assembled from separate shape, filling, repetition and alignment components. Setting
 * Info passes the data to each of them. Init then runs them in order: the shape lays out the
 * spots, the filling assigns prefabs, the repetition copies the set side by side and the alignment
 * shifts it along x. After that the spots move to the spawn depth and each one spawns as an
 * inactive enemy.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProceduralFormation : Formation {
    
    public IShape shape;
    public IFilling filling;
    public IRepetition repetition;
    
    
    public override Formation.Data Info {
        get {
            return data;
        }
        set {
            data = value;
            filling.Info = data;
                
            shape.Info = data;

            repetition.Info = data;
            
            alignment.Info = data;
        }
    }
    
    
    public override List<GameObject> Init() {
        List<Spot> spots = shape.Spots();
        // Filling runs before repetition, so the cloned copies carry the same prefabs as the
        // originals.
        filling.FillOut(spots);
        spots = repetition.Repeat(spots);
        alignment.Align(spots);
        foreach (Spot spot in spots) {
            spot.position.z += data.SpawnBounds.center.z;
        }
        this.spots = spots;
        
        List<GameObject> list = new List<GameObject>();
        foreach (Spot spot in this.spots) {
            GameObject enemy = Spawner.Spawn(spot.prefab, spot.position, Quaternion.identity);
            enemy.SetActive(false);
            list.Add(enemy);
        }
        return list;
    }
    
    
    public static List<Formation.Data> InfoList(Formation.Data data, int max) {
        return ShapeFactory.InfoList(data, max);
    }
}
