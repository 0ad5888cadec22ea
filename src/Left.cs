/*
 * Left alignment. Setting Info picks a random target x within the left half of the spawn bounds,
 * and Align shifts every spot so the leftmost one lands on that target. If Info is never set, the
 * target stays at -10.
 */
using UnityEngine;
using System.Collections.Generic;

public class Left : IAlignment {
    
    public float left = -10f;
    
    
    public override Formation.Data Info {
        set {
            left = Random.Range(value.SpawnBounds.min.x, value.SpawnBounds.center.x);
        }
    }
    
    
    public override void Align(List<Formation.Spot> spots) {
        float leftDif = left - FindLeft(spots);
        foreach(Formation.Spot spot in spots) {
            spot.position.x += leftDif;
        }
    }
    
    
    private float FindLeft(List<Formation.Spot> spots){
        float left = Mathf.Infinity;
        foreach (Formation.Spot spot in spots){
            if (spot.position.x <= left)
                left = spot.position.x;
        }
        return left;
    }
}
