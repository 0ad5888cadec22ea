/*
 * Base for shapes, which take the data and produce the unfilled spot layout.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class IShape : MonoBehaviour{
	
	public abstract Formation.Data Info { set; }
	
	
	public abstract List<Formation.Spot> Spots ();
}
