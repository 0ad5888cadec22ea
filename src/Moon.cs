using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The moon: while it is up, the spell of its element cannot be cast (SkillManager and the HUD rings
/// listen to OnMoonBegin/OnMoonEnd). It rises, stays at mid sky for skyTime, then sets. At mid sky it
/// raises OnMoonMidSky and, when asked (pauseAtMidSky, or while the moon tutorial runs), waits there
/// until UnpauseMoon.
///
/// A stage gets its moons from 'schedule' (stage index, element, seconds after the game starts), or
/// from anyone calling Rise. The phases run on timers; the moon's animation may end them earlier
/// through MoonAnimationTriggers (MoonAnimation_Top_Trigger / MoonAnimation_End_Trigger).
/// </summary>
public class Moon : MonoBehaviour
{
	public enum Phase { Down, Rising, MidSky, Setting }

	/// <summary>What the moon is doing now; moonElement is Element.None while it is down.</summary>
	[Serializable]
	public class State
	{
		public Element moonElement = Element.None;
		public Phase phase = Phase.Down;
		public bool paused;
	}

	/// <summary>One moon of a stage: on stage 'stage' (LevelParameter.LevelToLoad), 'time' seconds
	/// after the game starts, a moon of 'element' rises.</summary>
	[Serializable]
	public class Entry
	{
		public int stage;
		public Element element = Element.Fire;
		public float time = 10f;
	}

	public static event Action<Element> OnMoonBegin;
	public static event Action<Element> OnMoonEnd;
	public static event Action OnMoonMidSky;

	public static Moon Instance { get; private set; }

	/// <summary>Current moon, or null when there is no moon in the scene.</summary>
	public static State CurrentState
	{
		get { return Instance != null ? Instance.state : null; }
	}

	public List<Entry> schedule = new List<Entry>();

	/// <summary>Seconds from moonrise to mid sky.</summary>
	public float riseTime = 3f;
	/// <summary>Seconds the moon stays at mid sky (not counting a pause).</summary>
	public float skyTime = 10f;
	/// <summary>Seconds from leaving mid sky to moonset.</summary>
	public float setTime = 3f;
	/// <summary>Wait at mid sky until UnpauseMoon.</summary>
	public bool pauseAtMidSky;
	/// <summary>Element of the moon raised for the moon tutorial when the stage schedules none.</summary>
	public Element tutorialElement = Element.Fire;

	/// <summary>Optional: the moon's visual, shown while the moon is up.</summary>
	public GameObject moonObject;
	/// <summary>Optional: plays riseClip on moonrise (its events call MoonAnimationTriggers).</summary>
	public Animation moonAnimation;
	public string riseClip = "MoonRise";
	public string setClip = "MoonSet";

	readonly State state = new State();
	readonly List<Entry> pending = new List<Entry>();
	float gameTime;
	float phaseTime;
	bool midSkyPending;
	bool risenThisGame;

	void Awake()
	{
		Instance = this;
		GameCycle.OnGameInit += OnGameInit;
		GameCycle.OnGameFinished += OnGameOver;
		GameCycle.OnGameUnloaded += OnGameOver;
		if (moonObject != null) moonObject.SetActive(false);
	}

	void OnDestroy()
	{
		GameCycle.OnGameInit -= OnGameInit;
		GameCycle.OnGameFinished -= OnGameOver;
		GameCycle.OnGameUnloaded -= OnGameOver;
		if (Instance == this) Instance = null;
	}

	/// <summary>New game: any moon goes down at once and this stage's schedule is loaded.</summary>
	void OnGameInit()
	{
		MoonAnimation_End_Trigger();
		gameTime = 0;
		risenThisGame = false;
		pending.Clear();
		foreach (Entry e in schedule)
		{
			if (e.stage == LevelParameter.LevelToLoad) pending.Add(e);
		}
		pending.Sort((a, b) => a.time.CompareTo(b.time));
	}

	void OnGameOver()
	{
		pending.Clear();
		MoonAnimation_End_Trigger();
	}

	void Update()
	{
		if (GameCycle.paused) return;
		float dt = Time.deltaTime;

		gameTime += dt;
		if (state.phase == Phase.Down && pending.Count > 0 && gameTime >= pending[0].time)
		{
			Element element = pending[0].element;
			pending.RemoveAt(0);
			Rise(element);
		}
		else if (state.phase == Phase.Down && !risenThisGame && pending.Count == 0 && TutorialManager.CurrentTutorial is TutorialMoon)
		{
			// The moon tutorial needs a moon; one rises at once if the stage has none planned.
			Rise(tutorialElement);
		}

		if (state.paused)
		{
			// A listener that came late (the tutorial hooks in after its screen loads) still hears
			// that the moon reached mid sky.
			if (midSkyPending && OnMoonMidSky != null)
			{
				midSkyPending = false;
				OnMoonMidSky();
			}
			return;
		}

		phaseTime += dt;
		switch (state.phase)
		{
			case Phase.Rising:
				if (phaseTime >= riseTime) MoonAnimation_Top_Trigger();
				break;
			case Phase.MidSky:
				if (phaseTime >= skyTime) BeginSetting();
				break;
			case Phase.Setting:
				if (phaseTime >= setTime) MoonAnimation_End_Trigger();
				break;
		}
	}

	/// <summary>Starts a moon of element now, unless one is already up.</summary>
	public void Rise(Element element)
	{
		if (state.phase != Phase.Down || element == Element.None) return;

		risenThisGame = true;
		state.moonElement = element;
		state.phase = Phase.Rising;
		state.paused = false;
		phaseTime = 0;
		midSkyPending = false;

		if (moonObject != null) moonObject.SetActive(true);
		Play(riseClip);

		if (OnMoonBegin != null) OnMoonBegin(element);
	}

	/// <summary>The moon reached mid sky (from its animation or its timer).</summary>
	public void MoonAnimation_Top_Trigger()
	{
		if (state.phase != Phase.Rising) return;

		state.phase = Phase.MidSky;
		phaseTime = 0;

		bool pause = pauseAtMidSky || TutorialManager.CurrentTutorial is TutorialMoon;
		if (pause)
		{
			state.paused = true;
			SetAnimationSpeed(0);
		}

		if (OnMoonMidSky != null) OnMoonMidSky();
		else midSkyPending = pause;
	}

	/// <summary>The moon has set (from its animation or its timer): the element is free again.</summary>
	public void MoonAnimation_End_Trigger()
	{
		if (state.phase == Phase.Down) return;

		Element element = state.moonElement;
		state.phase = Phase.Down;
		state.moonElement = Element.None;
		state.paused = false;
		midSkyPending = false;
		SetAnimationSpeed(1);
		if (moonObject != null) moonObject.SetActive(false);

		if (OnMoonEnd != null) OnMoonEnd(element);
	}

	/// <summary>Lets a moon waiting at mid sky go on.</summary>
	public static void UnpauseMoon()
	{
		if (Instance == null || !Instance.state.paused) return;

		Instance.state.paused = false;
		Instance.midSkyPending = false;
		Instance.SetAnimationSpeed(1);
	}

	void BeginSetting()
	{
		state.phase = Phase.Setting;
		phaseTime = 0;
		Play(setClip);
	}

	void Play(string clip)
	{
		if (moonAnimation == null || string.IsNullOrEmpty(clip) || moonAnimation[clip] == null) return;
		moonAnimation.Play(clip);
	}

	void SetAnimationSpeed(float speed)
	{
		if (moonAnimation == null) return;
		foreach (AnimationState s in moonAnimation) s.speed = speed;
	}
}
