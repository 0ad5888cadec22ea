using System;
using UnityEngine;

/// <summary>
/// The stage camera's scroll along the field. scroller runs from 1 (the view over the castle,
/// where a stage starts) to 0 (the view over the spawn area); the camera sits between the two
/// view transforms accordingly. The player scrolls with the stick (RaltazoInput Axis1, pushing
/// forward looks further out) unless LockInteraction.LockStick; ForceScroll moves it on its own
/// (a positive speed looks further out), per second. Every move raises OnCameraScrolled.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public static float scroller = 1f;

	public static event Action<Vector3> OnCameraScrolled;

	static bool forced;
	static float forcedSpeed;

	public static CameraControl Instance { get; private set; }

	/// <summary>The camera moved (its own transform when not set).</summary>
	public Transform cameraTransform;
	/// <summary>Camera placement at scroller 1 (castle) and 0 (spawn area).</summary>
	public Transform castleView;
	public Transform fieldView;
	/// <summary>Scroll per second at full stick.</summary>
	public float stickSpeed = 0.5f;

	Vector2 stick;
	float lastScroller = -1f;
	RaltazoInput input;

	public static float CurrentScroll { get { return scroller; } }

	public static void ForceScroll(float speed)
	{
		forced = true;
		forcedSpeed = speed;
	}

	public static void StopForcedScroll()
	{
		forced = false;
		forcedSpeed = 0f;
	}

	void Awake()
	{
		Instance = this;
		if (!cameraTransform) cameraTransform = transform;
		GameCycle.OnGameInit += OnGameInit;
	}

	void OnDestroy()
	{
		if ((object)Instance == this) Instance = null;
		GameCycle.OnGameInit -= OnGameInit;
		if (input) input.OnAxisStickUpdate -= OnStick;
	}

	void OnEnable()
	{
		if (!input && RaltazoInput.Instance)
		{
			input = RaltazoInput.Instance;
			input.OnAxisStickUpdate += OnStick;
		}
		Apply();
	}

	void OnGameInit()
	{
		scroller = 1f;
		StopForcedScroll();
		stick = Vector2.zero;
	}

	void OnStick(RaltazoInput.AxisStick axis, Vector2 value)
	{
		if (axis == RaltazoInput.AxisStick.Axis1) stick = value;
	}

	void LateUpdate()
	{
		if (!input && RaltazoInput.Instance) OnEnable();

		if (forced) scroller -= forcedSpeed * Time.deltaTime;
		else if (!LockInteraction.LockStick) scroller -= stick.y * stickSpeed * Time.deltaTime;
		scroller = Mathf.Clamp01(scroller);
		Apply();
	}

	void Apply()
	{
		if (scroller == lastScroller) return;
		lastScroller = scroller;
		if (castleView && fieldView)
		{
			cameraTransform.position = Vector3.Lerp(fieldView.position, castleView.position, scroller);
			cameraTransform.rotation = Quaternion.Slerp(fieldView.rotation, castleView.rotation, scroller);
		}
		if (OnCameraScrolled != null) OnCameraScrolled(cameraTransform.position);
	}
}
