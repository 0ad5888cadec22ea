/*
 * When a krinkle with a KrinkleAI enters this trigger, marks it as dragged and adds it to the
 * krinkle list of the UndeadSwallowController instance.
 */
using UnityEngine;

public class SwallowCollider : MonoBehaviour {

	void OnTriggerEnter ( Collider target ) 
	{
		Krinkle hitKrinkle = target.GetComponent<Krinkle>();
		if(hitKrinkle != null && hitKrinkle.krinkleAI.GetComponent<KrinkleAI>() != null)
		{
			hitKrinkle.krinkleAI.GetComponent<KrinkleAI>().GotDrag = true;
			UndeadSwallowController.Instance.AddInKrinkleList(target.GetComponent<Krinkle>());
		}
	}
}
