/*
 * Filling that gives even-parity rows prefabA and odd-parity rows prefabB.
 */
using UnityEngine;

using System.Collections.Generic;

public class Line : Alternate {
	
	public override void FillOut (List<Formation.Spot> spots) {
		foreach (Formation.Spot spot in spots){
			spot.prefab = spot.line == Parity.Even ? prefabA : prefabB;
		}
	}
}
