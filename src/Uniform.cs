/*
 * Filling that puts the first listed prefab on every spot; any other prefabs in the list go
 * unused.
 */
using UnityEngine;

using System.Collections.Generic;

public class Uniform : IFilling {
	
	public GameObject prefab;
	
	
	public override Formation.Data Info {
		set {
			prefab = value.prefabs[0];
		}
	}
	
	
	public override void FillOut (List<Formation.Spot> spots) {
		foreach (Formation.Spot spot in spots){
			spot.prefab = prefab;
		}
	}
}
