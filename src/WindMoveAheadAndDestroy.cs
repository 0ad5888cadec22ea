using UnityEngine;

/// <summary>
/// A gust of wind (tagged "Wind") that travels straight ahead along its forward on the ground and
/// is removed after lifeTime seconds or travelDistance metres. Its Rigidbody velocity is kept at the
/// gust's velocity, which is what a bomb it blows back reads. A king's tornado that meets it calls
/// TornadoCollision: both stop there.
/// </summary>
public class WindMoveAheadAndDestroy : MonoBehaviour
{
	public float speed = 8f;
	public float lifeTime = 3f;
	/// <summary>0 means no distance limit.</summary>
	public float travelDistance;
	/// <summary>Left where a tornado stops the gust.</summary>
	public GameObject collisionEffect;
	/// <summary>The object removed; empty means this one.</summary>
	public GameObject objectToDestroy;

	private Rigidbody body;
	private Vector3 direction;
	private Vector3 start;
	private float timer;
	private bool stopped;

	private void Awake()
	{
		body = GetComponent<Rigidbody>();
		if (body != null)
			body.useGravity = false;
	}

	private void OnEnable()
	{
		Vector3 forward = transform.forward;
		forward.y = 0f;
		direction = forward.sqrMagnitude > 0f ? forward.normalized : Vector3.forward;
		start = transform.position;
		timer = 0f;
		stopped = false;
		SetVelocity(direction * speed);
	}

	private void OnDisable()
	{
		SetVelocity(Vector3.zero);
	}

	private void FixedUpdate()
	{
		if (stopped)
			return;

		Vector3 velocity = direction * speed;
		SetVelocity(velocity);
		// A kinematic (or missing) body is not moved by physics, so the gust moves itself.
		if (body == null || body.isKinematic)
			transform.position += velocity * Time.deltaTime;
	}

	private void Update()
	{
		if (stopped)
			return;

		timer += Time.deltaTime;
		bool timeUp = lifeTime > 0f && timer >= lifeTime;
		bool farEnough = travelDistance > 0f && (transform.position - start).magnitude >= travelDistance;
		if (timeUp || farEnough)
			Remove();
	}

	/// <summary>A tornado ran into this gust: the gust stops and goes.</summary>
	public void TornadoCollision()
	{
		if (stopped)
			return;
		if (collisionEffect != null)
			Instantiate(collisionEffect, transform.position, collisionEffect.transform.localRotation);
		Remove();
	}

	private void Remove()
	{
		stopped = true;
		SetVelocity(Vector3.zero);
		Destroy(objectToDestroy != null ? objectToDestroy : gameObject);
	}

	private void SetVelocity(Vector3 velocity)
	{
		if (body != null)
			body.velocity = velocity;
	}
}
