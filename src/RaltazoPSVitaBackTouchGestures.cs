/*
 * Fakes PSVita back touch with the mouse while Left Shift is held, for the ice gestures, but only
 * when vitaTouchIce is set. Update writes the static flag every frame, and its setter raises
 * OnVitaBackTouch only when the flag changes. Moving the mouse while Shift is held raises
 * OnIceMove, and releasing Shift raises OnIceTrigger. Both pass the screen position and the curve
 * hit point with its x clamped.
 */
using UnityEngine;

public class RaltazoPSVitaBackTouchGestures : MonoBehaviour
{
	public bool vitaTouchIce;

	public Vector2 zRange = new Vector2(3f,30f);
	public Vector2 xRange = new Vector2(-6f, 6f);

	/// <summary>
	/// Negative infinity makes the first distance test in Update pass at once.
	/// </summary>
	public Vector3 latestPosition = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
	private static bool _isEmulatingVitaBackTouch = false;
	public static event System.Action<bool> OnVitaBackTouch;
	public static event System.Action<Vector3, Vector3> OnIceMove;
	public static event System.Action<Vector3, Vector3> OnIceTrigger;
	private int vitafingerID = -1;

	private Vector3 LimitWorldPoint(Vector3 worldPoint)
	{
		// Only x is clamped, so x 8 becomes 6 with the default range.
		worldPoint.x = Mathf.Clamp(worldPoint.x, xRange.x, xRange.y);
		return worldPoint;
	}

	public static bool isEmulatingVitaBackTouch
	{
		get
		{
			return _isEmulatingVitaBackTouch;
		}
		set
		{
			// Listeners see each press and each release only once.
			if (_isEmulatingVitaBackTouch != value)
			{
				_isEmulatingVitaBackTouch = value;
				if (OnVitaBackTouch != null) OnVitaBackTouch(_isEmulatingVitaBackTouch);
			}
		}
	}

	private void Awake()
	{
		if (!vitaTouchIce) return;
		OnVitaBackTouch += mouseFakeVitaBackTouch;
	}

	private void mouseFakeVitaBackTouch(bool v)
	{
		if (!vitaTouchIce) return;
		if (!v)
		{
			if (OnIceTrigger != null)
			{
				// Resetting this makes the next press send a move at once.
				latestPosition = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
				//send the position of ice trigger so the ice would know where to come next
				Vector3 collisionWorldPoint;
				CurveComponent.GetCollisionPoint(Input.mousePosition, out collisionWorldPoint);
				collisionWorldPoint = LimitWorldPoint(collisionWorldPoint);
				OnIceTrigger(Input.mousePosition, collisionWorldPoint);
			}
		}
		else
		{
			vitafingerID = -1;
		}
	}

	void OnDestroy()
	{
		if (!vitaTouchIce) return;
		OnVitaBackTouch -= mouseFakeVitaBackTouch;
	}

	void Start()
	{
	}

	void Update()
	{
		if (!vitaTouchIce) return;
		isEmulatingVitaBackTouch = Input.GetKey(KeyCode.LeftShift);
		// Mouse coordinates are in pixels, so this needs a move of more than 0.1 pixel.
		if (isEmulatingVitaBackTouch && Vector3.SqrMagnitude(Input.mousePosition - latestPosition) > 0.01f)
		{
			//send the position of ice man so the ice would know where to go
			if (OnIceMove != null)
			{
				Vector3 collisionWorldPoint;
				CurveComponent.GetCollisionPoint(Input.mousePosition, out collisionWorldPoint);
				collisionWorldPoint = LimitWorldPoint(collisionWorldPoint);
				OnIceMove(Input.mousePosition, collisionWorldPoint);
			}
			// This is updated even when no one listens to OnIceMove.
			latestPosition = Input.mousePosition;
		}
	}


}
