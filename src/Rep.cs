/*
 * Repetition that places repeat copies of the spot set side by side along x, with a random gap
 * between neighbouring copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rep : IRepetition {
    
    public int repeat = 0;
    public float size = 0;
    public float minDistance = 2;
    
    
    public override Formation.Data Info {
        set {
            repeat = value.Repeat;
            size = value.SpawnBounds.size.x - minDistance;
        }
    }
    
    
    public override List<Formation.Spot> Repeat(List<Formation.Spot> spots) {
        // With a single copy, the input list itself is returned rather than clones.
        if (repeat == 1) {
            return spots;
        }
        List<Formation.Spot> newSpots = new List<Formation.Spot>();
        float left = Mathf.Infinity;
        float right = Mathf.NegativeInfinity;
        foreach (Formation.Spot spot in spots) {
            if (spot.position.x >= right)
                right = spot.position.x;
            if (spot.position.x <= left)
                left = spot.position.x;
        }
        // The gap is a random share of the space left after all copies, divided among the gaps,
        // plus minDistance. Example: size 18, copy width 4 and repeat 3 give (18-12)/2 = 3, so the
        // gap falls between 2 and 5.
        float distance = Mathf.Max(0, ((size - (right - left) * repeat) / (repeat - 1))) * Random.value + minDistance;
        for (int i = 0; i < repeat; i++) {
            foreach (Formation.Spot spot in spots) {
                Formation.Spot newSpot = spot.Clone();
                newSpot.position.x += (distance + (right - left)) * i;
                newSpots.Add(newSpot);
            }
        }
        return newSpots;
    }
}
