/*
 * Filling that gives even-parity columns prefabA and odd-parity columns prefabB.
 */
using UnityEngine;

using System.Collections.Generic;

public class Column : Alternate {
	
	public override void FillOut (List<Formation.Spot> spots) {
		foreach (Formation.Spot spot in spots){
			spot.prefab = spot.column == Parity.Even ? prefabA : prefabB;
		}
	}
}
