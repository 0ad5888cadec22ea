using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Places the spots of a formation across the spawn bounds. Info must be set before Align is called.
/// </summary>
public abstract class IAlignment : MonoBehaviour {
	
	public abstract Formation.Data Info { set; }
	
	public abstract void Align(List<Formation.Spot> spots);
}
