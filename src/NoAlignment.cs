/*
 * Moves the formation by a random horizontal offset so that its width stays inside the spawn
 * bounds, shrunk by the margin on both sides.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoAlignment : IAlignment {
    
    public float margin = 0;
    public float min = -10;
    public float max = 10;
    
    
    public override Formation.Data Info {
        set {
            min = value.SpawnBounds.min.x;
            max = value.SpawnBounds.max.x;
        }
    }
    
    
    public override void Align(List<Formation.Spot> spots) {
        // The offset is added to each existing x, so the range is measured from a leftmost x of
        // zero. Example: bounds -10 to 10, width 4 and margin 0 draw x from -10 to 6.
        float x = Random.Range(this.min + this.margin, this.max - this.FindWidth(spots)
                                - this.margin);
        foreach (Formation.Spot spot in spots) {
            spot.position.x += x;
        }
    }
    
    
    /// <summary>
    /// Width is the span between the smallest and the largest x.
    /// </summary>
    private float FindWidth(List<Formation.Spot> spots) {
        float leftEdge = Mathf.Infinity;
        float rightEdge = Mathf.NegativeInfinity;
        foreach (Formation.Spot spot in spots) {
            if (spot.position.x >= rightEdge)
                rightEdge = spot.position.x;
            if (spot.position.x <= leftEdge)
                leftEdge = spot.position.x;
        }
        return rightEdge - leftEdge;
    }
}
