/*
 * Single-spot formation at the origin. It needs nothing from the data, and its InfoList offers one
 * variant of one spot per copy, whatever max is.
 */
using UnityEngine;

using System.Collections.Generic;

public class Single : IShape {
    
    public override Formation.Data Info {
        set {
            
        }
    }
    
    
    public override List<Formation.Spot> Spots () {
        List<Formation.Spot> spots = new List<Formation.Spot>();
        spots.Add(new Formation.Spot(Vector3.zero, 0, 0));
        return spots;
    }
    
    
    public static List<Formation.Data> InfoList (Formation.Data info, int max) {
        List<Formation.Data> list = new List<Formation.Data>();
        list.Add(info.Clone(info.Total(1)));
        return list;
    }
}
