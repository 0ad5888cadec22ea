/*
 * Right alignment. Setting Info picks a random target x within the right half of the spawn bounds,
 * and Align shifts every spot so the rightmost one lands on that target. If Info is never set, the
 * target stays at 10.
 */
using UnityEngine;
using System.Collections.Generic;

public class Right : IAlignment {
    
    public float right = 10f;
    
    
    public override Formation.Data Info {
        set {
            right = Random.Range(value.SpawnBounds.center.x, value.SpawnBounds.max.x);
        }
    }
    
    
    public override void Align(List<Formation.Spot> spots) {
        float rightDif = right - FindRight(spots);
        foreach(Formation.Spot spot in spots) {
            spot.position.x += rightDif;
        }
    }
    
    
    private float FindRight(List<Formation.Spot> spots){
        float right = Mathf.NegativeInfinity;
        foreach (Formation.Spot spot in spots){
            if (spot.position.x >= right)
                right = spot.position.x;
        }
        return right;
    }
}
