/*
 * Base for repetition components, which take the data and return the spots copied into repeats.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class IRepetition : MonoBehaviour {
    
    public abstract Formation.Data Info {
        set;
    }
    
    
    public abstract List<Formation.Spot> Repeat(List<Formation.Spot> spots);
}
