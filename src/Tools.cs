/*
 * Sets the active state of a transform and everything below it, except any listed transform and
 * its whole subtree.
 */
using UnityEngine;


public class Tools : MonoBehaviour {
	
	
	public static void SetActiveRecursivelyIgnore(Transform current, Transform[] ignoreList, bool state){
		foreach(Transform t in ignoreList)
			if(current == t)	return;
		
		current.gameObject.SetActive(state);
		
		foreach(Transform child in current)
			SetActiveRecursivelyIgnore(child, ignoreList, state);
	}
}
