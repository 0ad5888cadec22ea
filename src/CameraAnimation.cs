using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The boss presentation, on the gameplay camera. A boss asks for it by blocking the input
/// (RaltazoInput.OnBossPresentation = true, from KingAI/RobotAI/UndeadAI.OnEnable, and from the
/// seated king's presentation wave). The camera then stops its cursor movement, plays its fly-over
/// clip and raises OnBossPresentation with the clip speed, so the boss plays its own presentation
/// clip at the same pace. When the clip is over it gives the camera back (EnableCursorMovement:
/// input unblocked, cursor movement on, camera back where it was) and lets the bosses start their
/// fight (FinishedPresentation, once for each boss).
/// A tutorial that takes the input over during the presentation (sets the flag false) cuts it
/// short; the bosses then wait until the tutorial calls EnableCursorMovement.
/// </summary>
public class CameraAnimation : MonoBehaviour
{
	/// <summary>Raised when a presentation starts, with the speed of the presentation clips.</summary>
	public static event Action<float> OnBossPresentation;

	public static CameraAnimation Instance { get; private set; }

	/// <summary>The Animation that plays the fly-over (this object's when not set).</summary>
	public Animation cameraAnimation;
	public AnimationClip presentation;
	public float presentationSpeed = 1f;
	/// <summary>How long the presentation lasts when there is no clip (seconds at speed 1).</summary>
	public float presentationTime = 4f;
	/// <summary>Camera and cursor controls that are off while the presentation plays.</summary>
	public List<MonoBehaviour> cursorMovement = new List<MonoBehaviour>();

	private enum State { Idle, Playing, CutShort }

	private State state = State.Idle;
	private float timeLeft;
	private Vector3 savedPosition;
	private Quaternion savedRotation;
	private readonly List<BossAI> presented = new List<BossAI>();

	private void Awake()
	{
		Instance = this;
		if (cameraAnimation == null)
			cameraAnimation = GetComponent<Animation>();
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	private void OnEnable()
	{
		GameCycle.OnGameUnloaded += OnGameUnloaded;
	}

	private void OnDisable()
	{
		GameCycle.OnGameUnloaded -= OnGameUnloaded;
	}

	/// <summary>A stage left during its presentation gives the input and the camera back; no boss is left to start.</summary>
	private void OnGameUnloaded()
	{
		if (state != State.Idle)
			GiveBack();
	}

	private void Update()
	{
		RaltazoInput input = RaltazoInput.Instance;
		bool requested = input != null && input.OnBossPresentation;

		if (state == State.Playing)
		{
			if (!requested)
			{
				// Someone else took the input over (a boss tutorial).
				StopFlyOver();
				state = State.CutShort;
				return;
			}
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f)
				EnableCursorMovement();
		}
		else if (requested)
		{
			Play();
		}
	}

	private void Play()
	{
		state = State.Playing;
		float speed = presentationSpeed > 0f ? presentationSpeed : 1f;

		SetCursorMovement(false);

		savedPosition = transform.position;
		savedRotation = transform.rotation;

		timeLeft = presentationTime / speed;
		if (cameraAnimation != null && presentation != null && cameraAnimation[presentation.name] != null)
		{
			cameraAnimation[presentation.name].speed = speed;
			cameraAnimation.Play(presentation.name);
			timeLeft = presentation.length / speed;
		}

		if (OnBossPresentation != null)
			OnBossPresentation(speed);
	}

	private void StopFlyOver()
	{
		if (cameraAnimation != null && presentation != null)
			cameraAnimation.Stop(presentation.name);
		transform.position = savedPosition;
		transform.rotation = savedRotation;
	}

	/// <summary>
	/// Ends the presentation (or what is left of it): input unblocked, cursor movement back on, and
	/// every boss that has not had its presentation finished yet starts its fight.
	/// </summary>
	public void EnableCursorMovement()
	{
		GiveBack();
		FinishBossPresentations();
	}

	/// <summary>The fly-over stopped, the input unblocked and the cursor movement back on.</summary>
	private void GiveBack()
	{
		if (state == State.Playing)
			StopFlyOver();
		state = State.Idle;

		if (RaltazoInput.Instance != null)
			RaltazoInput.Instance.OnBossPresentation = false;

		SetCursorMovement(true);
	}

	private void SetCursorMovement(bool on)
	{
		foreach (MonoBehaviour control in cursorMovement)
		{
			if (control != null)
				control.enabled = on;
		}
	}

	private void FinishBossPresentations()
	{
		presented.RemoveAll(b => b == null);

		foreach (BossAI boss in FindObjectsOfType(typeof(BossAI)))
		{
			if (presented.Contains(boss) || boss.health == null || boss.health.Dead)
				continue;
			presented.Add(boss);
			boss.FinishedPresentation();
		}

		foreach (KingSittingAI king in FindObjectsOfType(typeof(KingSittingAI)))
			king.FinishedPresentation();
	}
}
