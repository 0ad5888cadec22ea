using UnityEngine;
using System.Collections.Generic;

public class Arrow : IShape {
    
    public static Range<int> restriction = new Range<int>(1, 2);
    
    public int arrows = 0;
	public int side = 0;
	
	
	public override Formation.Data Info {
		set {
		    // The row count is the largest divisor of Count/Repeat up to its square root, with 1
		    // as the fallback, and side is half the count per row. Example: Count 10 and Repeat 1
		    // give sqrt 3, 2 divides 10, so arrows is 2 and side is 2.
		    var squareRootOfCount = (int)Mathf.Sqrt(value.Count / value.Repeat);
		    var i = squareRootOfCount;
		    for (; i > 1; i--) {
		        if ((value.Count / value.Repeat) % i == 0)
		            break;
		    }
		    
		    arrows = i;
		    side = (int)(value.Count / value.Repeat / i * 0.5f);
		}
	}
	
	
	/// <summary>
	/// Each row is a V of 2*side+1 spots, and the tip sits furthest along z.
	/// </summary>
	public override List<Formation.Spot> Spots () {
	    List<Formation.Spot> spots = new List<Formation.Spot>();
	    for (int line = 0; line < arrows; line++) {
	        for (int column = -side; column <= side; column++) { 
	            float x = column;
	            float z = -Mathf.Abs(column) + line;
	            spots.Add(new Formation.Spot(new Vector3(x, 0, z), line, column));
	        }
	    }
	    return spots;
	}
	
	
	public static List<Formation.Data> InfoList (Formation.Data info, int max) {
        List<Formation.Data> list = new List<Formation.Data>();
        // Row widths are odd, namely 3 and 5, and row counts run over the restriction.
        int minWidth = restriction.min * 2 + 1;
        int maxWidth = restriction.max * 2 + 1;
        for (int i = minWidth; i <= maxWidth; i += 2) {
            for (int j = restriction.min; j <= restriction.max; j++) {
                int count = info.Total(i * j);
                if (count > max) {
                    break;
                }
                list.Add(info.Clone(count));
            }
        }
        return list;
    }
}
