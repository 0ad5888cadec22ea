/*
 * Base for fillings, which take the data and then assign each spot a prefab.
 */
using UnityEngine;

using System.Collections.Generic;

public abstract class IFilling : MonoBehaviour {
	
	public abstract Formation.Data Info { set; }
	
	public abstract void FillOut (List<Formation.Spot> spots);
}
