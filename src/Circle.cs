/*
 * Ring-shaped formation: a centre spot plus rings of 6, 12 and 18 spots, where ring r holds 6r
 * spots evenly spaced at radius r.
 */
using UnityEngine;
using System.Collections.Generic;

public class Circle : IShape {
    
    public static Range<int> restriction = new Range<int>(1, 3);
    
    private int length = 0;
    
    public override Formation.Data Info {
        set {
            // Counts the rings that fit the count per copy, plus one for the centre. Example: 19
            // gives (19-1)/6 = 3, then sqrt(25) = 5 and (5-1)/2 = 2, so length is 3, giving rings
            // 1 and 2 (6 + 12 spots) plus the centre.
            length = ((int)Mathf.Sqrt(8 * (((value.Count / value.Repeat) - 1) / 6) + 1) - 1) / 2 + 1;
            Debug.Log(value.Count + " - " + this.length);
        }
    }
    
    public override List<Formation.Spot> Spots() {
        List<Formation.Spot> spots = new List<Formation.Spot>();
        for (int line = 1; line < length; line++) {
            int enemies = line * 6;
            for (int column = 0; column < enemies; column++) {
                float x = line * Mathf.Cos(column * (360 / enemies) * Mathf.Deg2Rad);
                float z = line * Mathf.Sin(column * (360 / enemies) * Mathf.Deg2Rad);
                spots.Add(new Formation.Spot(new Vector3(x, 0, z), line, column));
            }
        }
        spots.Add(new Formation.Spot(Vector3.zero, 0, 0));
        return spots;
    }
    
    
    public static List<Formation.Data> InfoList(Formation.Data info, int max) { 
        List<Formation.Data> list = new List<Formation.Data>();
        int j = 1;
        int total = info.Total(1);
        // Offers totals of 1, 7 and 19 times Repeat, each only while it is below max.
        while (total < max && j <= restriction.max) {
            Debug.Log(total);
            list.Add(info.Clone(total));
            total += info.Total((j++) * 6);
        }
        return list;
    }
}
