/*
 * Destroys any object tagged "Ice" that touches this one, by trigger or by physical collision,
 * through its DestroyLeavingObjects component.
 */
using UnityEngine;

public class BossDestroyObject : MonoBehaviour
{


		private void OnTriggerEnter ( Collider target )
		{
				if (target.tag == "Ice")
				{
						target.GetComponent<DestroyLeavingObjects>().DestroyObject();
				}
		}

		private void OnCollisionEnter ( Collision col )
		{
				if (col.gameObject.tag == "Ice")
				{
						col.gameObject.GetComponent<DestroyLeavingObjects>().DestroyObject();
				}
		}
}
