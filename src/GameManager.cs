using System;
using UnityEngine;

/// <summary>
/// The stage's shared state. The stage scene registers itself here (LevelManager and Castle in
/// their Awake); LevelManager resets the per-stage values (score, combo, flags) when a stage
/// starts. Kills score their points at once; kills less than ComboTime apart form a combo, and
/// when it ends its points count again once per extra kill (x2, x3... up to MaxComboMultiplier).
/// </summary>
public static class GameManager
{
	public const float ComboTime = 1.5f;
	public const int MaxComboMultiplier = 5;

	static LevelManager levelManager;
	static Castle castle;
	static LightManager lightManager;

	public static bool StageVictory;
	public static bool FlawlessStage = true;
	public static int Score;

	/// <summary>The new score after a change.</summary>
	public static event Action<int> OnScoreChanged;
	/// <summary>A combo grew: its base points and its multiplier (2 or more).</summary>
	public static event Action<int, int> OnComboChanged;
	/// <summary>A combo ended: its base points and final multiplier (bonus already in Score).</summary>
	public static event Action<int, int> OnComboFinished;

	static int comboKills;
	static int comboPoints;
	static float lastKillTime = float.NegativeInfinity;

	public static LevelManager LevelManager
	{
		get { return levelManager; }
		set { levelManager = value; }
	}

	public static Castle Castle
	{
		get
		{
			if (!castle && levelManager && levelManager.castle) castle = levelManager.castle;
			return castle;
		}
		set { castle = value; }
	}

	public static LightManager LightManager
	{
		get
		{
			if (!lightManager && levelManager && levelManager.lightManager) lightManager = levelManager.lightManager;
			if (!lightManager) lightManager = (LightManager)UnityEngine.Object.FindObjectOfType(typeof(LightManager));
			return lightManager;
		}
		set { lightManager = value; }
	}

	/// <summary>Where squads spawn (their positions are offsets from its centre).</summary>
	public static Bounds SpawnBounds
	{
		get { return levelManager ? levelManager.SpawnBounds : new Bounds(Vector3.zero, Vector3.zero); }
	}

	/// <summary>Where spells may be cast.</summary>
	public static Bounds SpellBounds
	{
		get { return levelManager ? levelManager.SpellBounds : new Bounds(Vector3.zero, Vector3.zero); }
	}

	/// <summary>The stage's krinkle prefab of that name (the prefab object's name), or null.</summary>
	public static GameObject GetKrinkle(string name)
	{
		return levelManager ? levelManager.GetKrinkle(name) : null;
	}

	/// <summary>Fresh values for a new stage.</summary>
	public static void ResetStage()
	{
		StageVictory = false;
		FlawlessStage = true;
		Score = 0;
		comboKills = 0;
		comboPoints = 0;
		lastKillTime = float.NegativeInfinity;
		if (OnScoreChanged != null) OnScoreChanged(Score);
	}

	public static void AddScore(int points)
	{
		if (points == 0) return;
		Score += points;
		if (OnScoreChanged != null) OnScoreChanged(Score);
	}

	/// <summary>A kill: its points now, and the combo chain.</summary>
	public static void KrinkleKilled(Krinkle krinkle)
	{
		UpdateCombo();
		int points = krinkle.Points;
		comboKills++;
		comboPoints += points;
		lastKillTime = Time.time;
		AddScore(points);
		if (comboKills >= 2 && OnComboChanged != null) OnComboChanged(comboPoints, ComboMultiplier);
	}

	public static int ComboMultiplier { get { return Mathf.Min(comboKills, MaxComboMultiplier); } }

	/// <summary>Ends the combo once ComboTime has passed since the last kill (called every frame).</summary>
	public static void UpdateCombo()
	{
		if (comboKills > 0 && Time.time - lastKillTime > ComboTime) FinishCombo();
	}

	/// <summary>Settles the running combo: its points again for each multiplier step above one.</summary>
	public static void FinishCombo()
	{
		int kills = comboKills, points = comboPoints;
		comboKills = 0;
		comboPoints = 0;
		if (kills < 2) return;
		int multiplier = Mathf.Min(kills, MaxComboMultiplier);
		AddScore(points * (multiplier - 1));
		if (OnComboFinished != null) OnComboFinished(points, multiplier);
	}
}
