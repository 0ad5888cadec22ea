/*
 * Tells each KrinkleAI that enters this trigger that it is inside an area of the given element,
 * and tells it again when it leaves. The targets list lets OnDestroy send the exit notice to every
 * krinkle still inside.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementAtraction: MonoBehaviour
{
	public Element element;
	private List<KrinkleAI> targets	= new List<KrinkleAI>();
	
	void OnDestroy(){
		foreach(KrinkleAI krinkle in targets)
		{
			krinkle.ExitElementalArea(transform, element);
		}
		targets.Clear ();
	}

	private void OnTriggerEnter(Collider target){
		KrinkleAI targetKrinkle = target.GetComponentInChildren<KrinkleAI>();
		if(targetKrinkle) {
			targets.Add(targetKrinkle);
			targetKrinkle.EnterElementalArea(transform, element);
		}
	}
	
	private void OnTriggerExit(Collider target){
		KrinkleAI targetKrinkle = target.GetComponentInChildren<KrinkleAI>();
		if(targetKrinkle) {
			targets.Remove(targetKrinkle);
			targetKrinkle.ExitElementalArea(transform, element);
		}
	}
}
