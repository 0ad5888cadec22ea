/*
 * Triangular formation with a one-spot apex at the origin, where each following row is one spot
 * wider and one unit further toward -z.
 */
using UnityEngine;

using System.Collections.Generic;

public class Triangle : IShape {

    private static Range<int> restriction = new Range<int>(1, 4);
    
    private int lines = 0;
    
    public override Formation.Data Info {
        set {
            // Picks the largest row count whose triangular number fits the count per copy.
            // Example: 10 gives sqrt(81) = 9, so 4 rows; 7 gives 3 rows, which is 6 spots.
            lines = ((int)Mathf.Sqrt(8 * (value.Count / value.Repeat) + 1) - 1) / 2;
        }
    }
    
    
    public override List<Formation.Spot> Spots () {
        List<Formation.Spot> spots = new List<Formation.Spot>();
        for (int line = 0; line < lines; line++) {
            for (int column = 0; column <= line; column++) {
                float x = -line * 0.5f + column;
                float z = -line;
                spots.Add(new Formation.Spot(new Vector3(x, 0, z), line, column));
            }
        }
        return spots;
    }
    
    
    public static List<Formation.Data> InfoList (Formation.Data info, int max) {
        List<Formation.Data> list = new List<Formation.Data>();
        int i = 1;
        int total = info.Total(1);
        // Offers totals of 1, 3, 6 and 10 times Repeat, each only while it is below max.
        while (total < max && i <= restriction.max) {
            list.Add(info.Clone(total));
            total += info.Total(++i);
        }
        return list;
    }
}
