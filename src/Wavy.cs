/*
 * Wave-shaped formation: each line is a row of spots along x whose z follows a sine wave, and the
 * lines are stacked one unit apart in z.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wavy : IShape {
    
    static int freq = 20;
    static int amp = 5;
    
    private int lines = 0;
    
    static int NumberPerLayer {
        get {
            // With freq 20 this gives 360/20 + 1 = 19 spots, one every 20 degrees from 0 to 360
            // inclusive.
            return 360 / freq + 1;
        }
    }

    public override Formation.Data Info {
        set {
            // The result rounds down, so a count per copy below 19 gives no lines and no spots.
            this.lines = value.Count / value.Repeat / NumberPerLayer;
        }
    }

    public override List<Formation.Spot> Spots () {
        List<Formation.Spot> spots = new List<Formation.Spot>();
        var count = NumberPerLayer; 
        for (int line = 0; line < lines; line++) {
            for (int column = 0; column < count; column++) {
                float x = column;
                float z = line + amp * Mathf.Sin(column * freq * Mathf.Deg2Rad);
                spots.Add(new Formation.Spot(new Vector3(x, 0, z), line, column));
            }
        }
        return spots;
    }
    
    
    public static List<Formation.Data> InfoList (Formation.Data info, int max) {
        List<Formation.Data> list = new List<Formation.Data>();
        var count = NumberPerLayer;
        int i = 1;
        var total = info.Total(count);
        // Totals are whole multiples of 19 per copy, starting from one line, and the loop
        // continues while they stay below max, with no cap on the number of lines.
        while (total < max) {
            list.Add(info.Clone(total));
            total = info.Total(count * ++i);
        }
        
        return list;
    }
}
