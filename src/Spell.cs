using UnityEngine;

/// <summary>
/// Implements the behavior common on all spells. Each spell is a script attached to a GameObject.
/// </summary>
public class Spell : MonoBehaviour {
	
	
	/// <summary>
	/// Refers to the Element that a spell is tied to.
	/// </summary>	
	public Element spellType;
	public int level = 1;

	public int enabledOnWave;
	
	[HideInInspector]
	public bool disabledByMoon;
	
	/// <summary>
	/// Gets or sets the type of the Element that this spell is tied to.
	/// </summary>
	/// <value>
	/// The type of the spell.
	/// </value>
	public virtual Element SpellType {
		get { return spellType; }
		set { spellType = value; }
	}	
	/// <summary>
	/// Gets or sets the Level of this Spell.
	/// </summary>
	/// <value>
	/// The Level.
	/// </value>
	public virtual int Level {
		get { return level; }
		set { level = value; }
	}

	public bool CanUse{
		// Usable once its wave is unlocked, or on the level that introduces it. Example:
		// LevelToLoad 4 allows enabledOnWave 5.
		get{return (enabledOnWave <= GameProgress.CurrentStageUnlocked || enabledOnWave == LevelParameter.LevelToLoad + 1);}
	}


	/// <summary>
	/// Uses the Unit's Awake function for internal initializations.
	/// </summary>
	protected virtual void Awake() {
		disabledByMoon = false;
		// This is a static event, so OnDestroy must remove the handler or it outlives the object.
		GameCycle.OnGameInit += OnGameInit;
	}

	protected virtual void OnDestroy()
	{
		GameCycle.OnGameInit -= OnGameInit;
	}
	
	protected virtual void OnGameInit()
	{
		// Each new game clears the moon block.
		disabledByMoon = false;
	}
}
