using UnityEngine;

/// <summary>
/// Plain kinematic walker on the krinkle root. Each FixedUpdate, while enabled, it moves the root
/// by movementDirection * speed (plus the ExternalForces push; nothing while frozen or stopped)
/// and keeps the collider standing on the "Environment" ground found below it. While enabled the
/// root's Rigidbody is held (no gravity, no velocity); disabling the motor (launch, tornado,
/// thrown minions) gives the body back to physics, and the behaviours turn it on again once the
/// same ground is within the collider's radius + 0.02 below its centre (LaunchMoveController).
/// </summary>
public class MovementMotor : MonoBehaviour
{
	public Vector3 movementDirection;
	public float speed = 1f;
	public SphereCollider col;
	public Transform cachedTransform;

	/// <summary>How far below the collider the ground is still followed (steps down, slopes).</summary>
	public float groundSnapDistance = 0.5f;

	Rigidbody body;
	ExternalForces forces;
	float walkSpeed;
	Vector3 lastVelocity;

	static int groundMask = -1;

	void Awake()
	{
		cachedTransform = transform;
		if (!col) col = GetComponent<SphereCollider>();
		body = GetComponent<Rigidbody>();
		forces = GetComponent<ExternalForces>();
		walkSpeed = speed > 0 ? speed : 1f;
		if (groundMask == -1) groundMask = 1 << LayerMask.NameToLayer("Environment");
	}

	void OnEnable()
	{
		lastVelocity = Vector3.zero;
		Hold(true);
	}

	void OnDisable()
	{
		lastVelocity = Vector3.zero;
		Hold(false);
	}

	void Hold(bool hold)
	{
		if (!body || body.isKinematic) return;
		body.useGravity = !hold;
		if (hold) body.velocity = Vector3.zero;
	}

	/// <summary>The horizontal velocity the motor gives this frame (m/s).</summary>
	public Vector3 Velocity
	{
		get
		{
			bool halted = forces && (forces.Frozen || forces.Stopped);
			Vector3 v = halted ? Vector3.zero : movementDirection * speed;
			if (forces) v += forces.PushVelocity;
			v.y = 0f;
			return v;
		}
	}

	void FixedUpdate()
	{
		Vector3 v = Velocity;
		Vector3 from = cachedTransform.position;
		Vector3 position = from + v * Time.deltaTime;

		bool grounded = SnapToGround(ref position);
		if (!grounded && v.x != 0f)
		{
			// The side of the field: it walks along it instead of off it, and its behaviours hear
			// of the collision (the crazy walk turns).
			Vector3 along = new Vector3(from.x, position.y, position.z);
			Vector3 here = from;
			if (SnapToGround(ref along) && SnapToGround(ref here))
			{
				position = along;
				grounded = true;
				v.x = 0f;
				gameObject.BroadcastMessage("OnCollision", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		lastVelocity = v;
		cachedTransform.position = position;

		if (body && !body.isKinematic)
		{
			// On the ground the motor carries the body; off an edge it falls.
			body.useGravity = !grounded;
			body.velocity = grounded ? Vector3.zero : new Vector3(0f, body.velocity.y, 0f);
		}
	}

	/// <summary>Puts the bottom of the collider on the ground below; false if there is none near.</summary>
	bool SnapToGround(ref Vector3 position)
	{
		if (!col) return true;
		float radius = col.radius;
		Vector3 centre = position + col.center;
		Vector3 origin = centre + Vector3.up * (radius + 1f);
		RaycastHit hit;
		if (!Physics.Raycast(origin, Vector3.down, out hit, 2f * radius + 1f + groundSnapDistance, groundMask))
			return false;
		position.y += hit.point.y - (centre.y - radius);
		return true;
	}

	/// <summary>Walk speed relative to the normal walk (1 walking, 0 standing or frozen); drives the walk clip.</summary>
	public float MovementMagnitude()
	{
		if (!enabled) return 0f;
		if (forces && (forces.Frozen || forces.Stopped)) return 0f;
		return movementDirection.magnitude * speed / walkSpeed;
	}

	/// <summary>True while the creature actually moves towards the castle (+z) this frame.</summary>
	public bool IsForward()
	{
		return lastVelocity.z > 0f;
	}
}
