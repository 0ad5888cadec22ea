/*
 * Filling that gives each spot a prefab picked at random from the whole list, so any listed prefab
 * can appear.
 */
using UnityEngine;

using System.Collections.Generic;

public class Mixed : IFilling {
	
	public List<GameObject> prefabs;
	
	
	public override Formation.Data Info {
		set {
			prefabs = value.prefabs;
		}
	}
	
	
	public override void FillOut (List<Formation.Spot> spots) {
		foreach (Formation.Spot spot in spots){
			spot.prefab = prefabs[Random.Range(0, prefabs.Count)];
		}
	}
}
