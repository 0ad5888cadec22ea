/*
 * Filling that gives prefabA where row and column parity match, and prefabB otherwise.
 */
using UnityEngine;

using System.Collections.Generic;

public class Cross : Alternate {
	
	public override void FillOut (List<Formation.Spot> spots) {
		foreach (Formation.Spot spot in spots){
			spot.prefab = spot.line == spot.column ? prefabA : prefabB;
		}
	}
}
