/*
 * Grid-shaped formation. Info splits the count per copy into lines and columns, Spots lays the
 * grid out centred on the origin, and InfoList lists the grid sizes that fit under a limit.
 */
using UnityEngine;

using System.Collections.Generic;

public class Rectangle : IShape {

    private static Range<int> restriction = new Range<int>(2, 5);
	
	public int lines = 0;
	public int columns = 0;
	
	
	public override Formation.Data Info {
		set {
		    // lines is the largest divisor of Count/Repeat up to its square root, and columns is
		    // the matching quotient. Example: Count 12 with Repeat 1 gives 3 lines by 4 columns.
		    int squareRootOfCount = (int)Mathf.Sqrt(value.Count / value.Repeat);
		    int i = squareRootOfCount;
		    for (; i > 1; i--) {
		        if ((value.Count / value.Repeat) % i == 0)
		            break;
		    }
		    lines = i;
		    
		    // For a prime count, i drops to 1, which gives one line holding the whole count per
		    // copy as columns.
		    columns = value.Count / value.Repeat / i;
		}
	}
	
	
	public override List<Formation.Spot> Spots () {
	    List<Formation.Spot> spots = new List<Formation.Spot>();
	    for (int column = 0; column < columns; column++) {
	        for (int line = 0; line < lines; line++) {
	            float x = column - columns * 0.5f;
	            float z = line - lines * 0.5f;
	            // The arguments go in as (column, line), so a Line filling alternates along x here
	            // and a Column filling alternates along z.
	            spots.Add(new Formation.Spot(new Vector3(x, 0, z), column, line));
	        }
	    }
	    return spots;
	}
	
	
	public static List<Formation.Data> InfoList (Formation.Data info, int max) {
        List<Formation.Data> list = new List<Formation.Data>();
        // Lists i-by-j grids with 2 ≤ j ≤ i ≤ 5, skipping transposed duplicates, and each inner
        // loop stops at the first total above max. Example: Repeat 1 and max 10 give 4, 6, 9, 8
        // and 10.
        for (int i = restriction.min; i <= restriction.max; i++) {
            for (int j = restriction.min; j <= i; j++) {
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
