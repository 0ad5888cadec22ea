using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The undead's swallow (its regeneration attack). While the swallow clip has the swallow collider
/// on, the krinkles it touches (SwallowCollider) are pulled into the mouth; each one swallowed gives
/// back regenPerKrinkle of the undead's maximum life. A krinkle that is burning or of an
/// indigestible kind gives no life and upsets the undead instead: the swallow then ends in a
/// knockback (UndeadAI.IsKnockedback, read at the end of the swallow clip).
/// </summary>
public class UndeadSwallowController : MonoBehaviour
{
	public static UndeadSwallowController Instance { get; private set; }

	public UndeadAI ai;
	/// <summary>The trigger carrying SwallowCollider; found among the children when not set.</summary>
	public Collider swallowCollider;
	/// <summary>Where the krinkles are pulled to; the undead's own position when not set.</summary>
	public Transform mouth;
	public float pullSpeed = 6f;
	public float swallowDistance = 0.6f;
	/// <summary>Part of the maximum life given back by each krinkle swallowed.</summary>
	public float regenPerKrinkle = 0.05f;
	public List<Krinkle.EnumType> indigestibleTypes = new List<Krinkle.EnumType> { Krinkle.EnumType.Fire };

	private readonly List<Krinkle> pulled = new List<Krinkle>();
	/// <summary>How each pulled krinkle's motor and body were, to give them back on release.</summary>
	private readonly Dictionary<Krinkle, bool[]> heldState = new Dictionary<Krinkle, bool[]>();

	private void Awake()
	{
		Instance = this;

		if (ai == null && transform.parent != null)
			ai = transform.parent.GetComponentInChildren<UndeadAI>();
		if (swallowCollider == null)
		{
			SwallowCollider trigger = GetComponentInChildren<SwallowCollider>();
			if (trigger == null && transform.parent != null)
				trigger = transform.parent.GetComponentInChildren<SwallowCollider>();
			if (trigger != null)
				swallowCollider = trigger.GetComponent<Collider>();
		}
		if (swallowCollider != null)
			swallowCollider.enabled = false;
	}

	private void OnDestroy()
	{
		ReleaseAll();
		if (Instance == this)
			Instance = null;
	}

	/// <summary>The swallow is over: nothing more is caught, and krinkles still on their way are let go.</summary>
	private void OnDisable()
	{
		if (swallowCollider != null)
			swallowCollider.enabled = false;
		ReleaseAll();
	}

	public void EnableSwallowCollider()
	{
		if (ai != null && ai.health.Dead)
			return;
		if (swallowCollider != null)
			swallowCollider.enabled = true;
	}

	/// <summary>No more krinkles are caught; those already caught keep coming (unless the undead is dead).</summary>
	public void DisableSwallowCollider()
	{
		if (swallowCollider != null)
			swallowCollider.enabled = false;
		if (ai != null && ai.health.Dead)
			ReleaseAll();
	}

	public void AddInKrinkleList(Krinkle krinkle)
	{
		if (krinkle == null || pulled.Contains(krinkle))
			return;
		if (ai != null && (krinkle.krinkleAI == ai || ai.health.Dead))
			return;
		Health life = krinkle.GetComponent<Health>();
		if (life != null && life.Dead)
			return;

		// The pull moves the krinkle itself: its motor and physics stay out of the way meanwhile.
		MovementMotor motor = krinkle.GetComponent<MovementMotor>();
		Rigidbody body = krinkle.GetComponent<Rigidbody>();
		heldState[krinkle] = new bool[] { motor != null && motor.enabled, body != null && body.isKinematic };
		if (motor != null)
			motor.enabled = false;
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.isKinematic = true;
		}
		pulled.Add(krinkle);
	}

	private void Update()
	{
		if (pulled.Count == 0)
			return;

		Vector3 target = mouth != null ? mouth.position : (ai != null ? ai.transform.position : transform.position);
		float step = pullSpeed * Time.deltaTime;

		foreach (Krinkle krinkle in new List<Krinkle>(pulled))
		{
			if (krinkle == null || !krinkle.gameObject.activeInHierarchy)
			{
				pulled.Remove(krinkle);
				heldState.Remove(krinkle);
				continue;
			}
			Health life = krinkle.GetComponent<Health>();
			if (life != null && life.Dead)
			{
				// Killed on the way: it stays where it died.
				Release(krinkle);
				continue;
			}

			Transform t = krinkle.transform;
			Vector3 toMouth = target - t.position;
			if (toMouth.magnitude <= Mathf.Max(swallowDistance, step))
				Swallow(krinkle);
			else
				t.position += toMouth.normalized * step;
		}
	}

	private void Swallow(Krinkle krinkle)
	{
		pulled.Remove(krinkle);
		heldState.Remove(krinkle);

		if (ai != null && !ai.health.Dead)
		{
			if (krinkle.OnFire || indigestibleTypes.Contains(krinkle.Type))
			{
				Debug.Log("[Undead] swallowed " + krinkle.name + ": it cannot digest it");
				ai.IsKnockedback = true;
			}
			else if (regenPerKrinkle > 0f)
			{
				Health health = ai.health;
				health.Life = Mathf.Min(health.MaxLife, health.Life + regenPerKrinkle * health.MaxLife);
				if (UIUndeadHeath.Instance != null)
					UIUndeadHeath.Instance.UpdateHud(health.Life / health.MaxLife);
			}
		}

		krinkle.Destroy();
	}

	private void ReleaseAll()
	{
		foreach (Krinkle krinkle in new List<Krinkle>(pulled))
			Release(krinkle);
		pulled.Clear();
		heldState.Clear();
	}

	private void Release(Krinkle krinkle)
	{
		pulled.Remove(krinkle);
		// Every krinkle in pulled has its state kept.
		bool[] state = heldState[krinkle];
		heldState.Remove(krinkle);
		if (krinkle == null)
			return;

		Rigidbody body = krinkle.GetComponent<Rigidbody>();
		if (body != null)
			body.isKinematic = state[1];
		Health life = krinkle.GetComponent<Health>();
		MovementMotor motor = krinkle.GetComponent<MovementMotor>();
		if (motor != null && (life == null || !life.Dead))
			motor.enabled = state[0];
		KrinkleAI krinkleAI = krinkle.krinkleAI as KrinkleAI;
		if (krinkleAI != null)
			krinkleAI.GotDrag = false;
	}
}
