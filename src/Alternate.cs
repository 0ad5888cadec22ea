/*
 * Base for fillings that use two prefabs, the first and second entries of the data's prefab list.
 */
using UnityEngine;


public abstract class Alternate : IFilling {
	
	public GameObject prefabA;
	public GameObject prefabB;
	
	
	public override Formation.Data Info {
		set {
			prefabA = value.prefabs[0];
			prefabB = value.prefabs[1];
		}
	}
}
