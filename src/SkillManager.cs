/*
 * Acts as the scene-wide hub for spells and power-ups: static members find one SkillManager in the
 * scene on first use and forward to it, and static raise methods turn spell, cooldown, ring and
 * power-up changes into events for listeners. Awake maps each Element to its spell component and
 * each power-up type to its component, then subscribes to game-cycle and moon events. Spells are
 * switched on or off by the player's progress in OnEnable and again on game init. Power-ups live
 * in a three-slot array (slot 0 from pickups, later slots from extras) with a selected index, and
 * rage state is ended by a delayed Invoke.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : MonoBehaviour 
{
	static private string EXCEPTION = "SkillManager not found.";

	/// <summary>
	/// Listeners subscribe to these static events; the matching static raise methods below return
	/// without firing when no SkillManager exists in the scene.
	/// </summary>
	public static event SpellHandler OnTrySpellCast;
	public static event SpellHandler OnSpellCast;	
	public static event SpellHandler OnSpellInit;	
	public static event ElementHandler OnBrokenRingBegin;
	public static event ElementHandler OnBrokenRingFinish;
	public static event RingBreakHandler OnRingNearBreak;
	public static event PowerUpHandler OnPowerUpUsed;
	public static event PowerUpHandler OnPowerUpPicked;
	public static event PowerUpHandler OnExtraPowerUpSelected;
	public static event ElementHandler OnCooldownInit;
	public static event ElementHandler OnCooldownFinished;
	public static event CooldownHandler OnCooldownUpdated;
	public static event ElementHandler OnDisabledSpell;
	public static Action OnAbortIce;

	public delegate void SpellHandler(Spell spell);
	public delegate void ElementHandler(Element Element);
	public delegate void RingBreakHandler(Element Element, bool isNear);
	public delegate void CooldownHandler(Element Element, float time);
	public delegate void PowerUpHandler(PowerUp powerUp);

	public EnergyBolt energyBolt;
	public CrownOfIce crownOfIce;
	public FireWall fireWall;
	public Mud mud;
	public Thunder thunder;
	public WaveOfAir waveOfAir;

	public CastleRepair castleRepair;
	public ChargingThunder chargingThunder;
	public TimeStop timeStop;
	public Food food;
	public Rage rage;

	/// <summary>
	/// Filled once in Awake; the spell lookups, moon handlers and reset loops all read this map, so
	/// an Element missing from it makes the moon handlers throw KeyNotFoundException.
	/// </summary>
	private Dictionary<Element, Spell> spellRelationship;
	private Dictionary<PowerUp.Type, PowerUp> powerUpRelationship;
	/// <summary>
	/// Slot 0 holds the last picked power-up and slots 1 and up hold extras; ResetPowerUp replaces
	/// the whole array with empty slots.
	/// </summary>
	private PowerUp[] powerUps;
	/// <summary>
	/// Starts at 0 because Awake never sets it, so slot 0 counts as selected until UnselectPowerUp
	/// sets it to INVALID_INDEX.
	/// </summary>
	private int selectedIndex; 


	private static SkillManager _instance;
	private static int POWER_UP_NUMBER = 3;
	private static int INVALID_INDEX = -1;
	/// <summary>
	/// Set when a Rage power-up is used, cleared by FinishRageEffect, ResetSpell and ResetPowerUp.
	/// </summary>
	private bool underRageEffect;
    private List<PickPowerUp> pickUps = null;

    public static List<PickPowerUp> PickUps 
    {
        get 
        {
            // Created on first read, so callers never get null back from the getter unless the
            // setter stored null.
            if (Instance.pickUps == null) Instance.pickUps = new List<PickPowerUp>();
            return Instance.pickUps;
        }
        set 
        {
            Instance.pickUps = value;
        }
    }

	public static Bounds SpellBounds
	{
		get { return GameManager.SpellBounds; }
	}


	#region INSTANCE
	
	public static SkillManager Instance
	{
		get
		{
			// The scene search runs only while nothing is cached; Unity's == null is also true for
			// a destroyed object, so a destroyed instance triggers a fresh search.
			if (_instance == null) 
			{
				_instance = (SkillManager)FindObjectOfType(typeof(SkillManager));
			}
			// With no SkillManager in the scene this only logs and returns null, so each caller
			// does its own null check.
			if (_instance == null ) 
			{
				Debug.Log(EXCEPTION);
			}
			
			return _instance;
		}// get
	}// Instance
	#endregion // INSTANCE
	
	#region SPELLS
	
	#region GET_SPELL
	
	public static EnergyBolt EnergyBolt 
	{
		get 
		{
			// The spell getters throw instead of returning null, unlike the power-up getters
			// further down, which return null.
			if (Instance == null) 
			{
				throw new UnityException(EXCEPTION);
			}
			return Instance.energyBolt;
		}
	}
	
	public static CrownOfIce CrownOfIce 
	{
		get 
		{
			if (Instance == null) 
			{
				throw new UnityException(EXCEPTION);
			}
			return Instance.crownOfIce;
		}
	}
	
	public static FireWall FireWall 
	{
		get 
		{
			if (Instance == null) 
			{
				throw new UnityException(EXCEPTION);
			}
			return Instance.fireWall;
		}
	}
	
	public static Mud Mud 
	{
		get 
		{
			if (Instance == null) 
			{
				throw new UnityException(EXCEPTION);
			}
			return Instance.mud;
		}
	}
	
	public static WaveOfAir WaveOfAir 
	{
		get 
		{
			if (Instance == null) 
			{
				throw new UnityException(EXCEPTION);
			}
			return Instance.waveOfAir;
		}
	}

	public static Thunder Thunder
	{
		get 
		{
			if (Instance == null) 
			{
				throw new UnityException(EXCEPTION);
			}
			return Instance.thunder;
		}
	}
	#endregion GET_SPELL

	/// <summary>
	/// Awake runs before OnEnable, so the maps exist by the time SetSpells iterates them.
	/// </summary>
	private void Awake()
	{
		spellRelationship = new Dictionary<Element, Spell>();		
		spellRelationship.Add(Element.Air, waveOfAir);
		spellRelationship.Add(Element.Earth, mud);
		spellRelationship.Add(Element.Energy, energyBolt);
		spellRelationship.Add(Element.Fire, fireWall);
		// Stores the Spell component found on the thunder object, not the thunder field itself.
		spellRelationship.Add(Element.Thunder, thunder.GetComponent<Spell>());
		spellRelationship.Add(Element.Water, crownOfIce);
		
		powerUpRelationship = new Dictionary<PowerUp.Type, PowerUp>();
		powerUpRelationship.Add(PowerUp.Type.CastleRepair, castleRepair);
		powerUpRelationship.Add(PowerUp.Type.ChargingThunder, chargingThunder);
		powerUpRelationship.Add(PowerUp.Type.TimeStop, timeStop);
		powerUpRelationship.Add(PowerUp.Type.Food, food);
		powerUpRelationship.Add(PowerUp.Type.Rage, rage);

		powerUps = new PowerUp[POWER_UP_NUMBER];
		underRageEffect = false;

		// Unsubscribed in OnDestroy; handlers left attached would keep running after this object
		// is gone.
		GameCycle.OnGameLoaded += OnGameLoaded;
		GameCycle.OnGameUnloaded += OnGameUnloaded;
		GameCycle.OnGameInit += OnGameInit;

		Moon.OnMoonBegin += OnMoonBegin;
		Moon.OnMoonEnd += OnMoonEnd;
	}

	/// <summary>
	/// Applies progress-based enabling each time the component is enabled, not only at game init.
	/// </summary>
	private void OnEnable()
	{
		SetSpells();
	}

	private void OnDestroy()
	{
		GameCycle.OnGameLoaded -= OnGameLoaded;
		GameCycle.OnGameUnloaded -= OnGameUnloaded;
		GameCycle.OnGameInit -= OnGameInit;

		Moon.OnMoonBegin -= OnMoonBegin;
		Moon.OnMoonEnd -= OnMoonEnd;
	}

	public static void CooldownInit(Element element)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnCooldownInit != null)
		{
			OnCooldownInit(element);	
		}
	}

	public static void CooldownFinished(Element element)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnCooldownFinished != null)
		{
			OnCooldownFinished(element);	
		}
	}

	public static void CooldownUpdated(Element element, float percent)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnCooldownUpdated != null)
		{
			OnCooldownUpdated(element, percent);	
		}
	}

	public static void DisableSpell(Element element)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnDisabledSpell != null)
		{
			OnDisabledSpell(element);	
		}
	}

	public static void TrySpellCast(Spell spell)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnTrySpellCast != null)
		{
			OnTrySpellCast(spell);	
		}
	}

	public static void SpellCast(Spell spell)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnSpellCast != null)
		{
			OnSpellCast(spell);	
		}
	}

	public static void SpellInit(Spell spell)
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnSpellInit != null)
		{
			OnSpellInit(spell);	
		}
	}

	public static void AbortIce()
	{	
		if(Instance == null)
		{
			return;	
		}

		if(OnAbortIce != null)
		{
			OnAbortIce();
		}
	}

	#endregion SPELLS

	#region THUNDER

	/// <summary>
	/// Does nothing when the thunder is locked. Otherwise it casts at the spell area's centre
	/// lowered by 0.3 on y; for example, a centre at (0, 1, 5) gives (0, 0.7, 5).
	/// </summary>
	public static void OnThunderClicked()
	{
		if (Instance == null || LockInteraction.LockThunder) 
		{
			return;
		}

		Vector3 pos = SpellBounds.center;
		pos.y -= 0.3f;
		
		Instance.thunder.Cast(pos);
	}

    #endregion THUNDER

    #region Spells
    
    #region State
    /// <summary>
    /// A lock from LockInteraction wins over the spell's own state; otherwise the result is the
    /// mapped spell's enabled flag.
    /// </summary>
    public static bool HasSpell(Element element) 
    {
        if (Instance == null || LockInteraction.LockedSpell(element))
		{
            return false;        
		}

        if (Instance.spellRelationship.ContainsKey(element)) 
		{
            return Instance.spellRelationship[element].enabled;
        }
        return false;
    }

	/// <summary>
	/// Checks the lock and then the progress rule in Spell.CanUse, and ignores the enabled flag;
	/// for example, enabledOnWave 4 with CurrentStageUnlocked 2 and LevelToLoad 3 passes because 4
	/// equals 3 + 1.
	/// </summary>
	public static bool CanUse(Element element) 
	{
		if (Instance == null || LockInteraction.LockedSpell(element)) 
		{
			return false;        
		}
		
		if (Instance.spellRelationship.ContainsKey(element)) 
		{
			// Cada script é responsável por avisar quando ele não pode ser usado
			return Instance.spellRelationship[element].CanUse;
		}
		return false;
	}

    /// <summary>
    /// Same as HasSpell without the lock check, so it reports the component state even for a locked
    /// spell.
    /// </summary>
    public static bool IsSpellActivated(Element element) 
    {
        if (Instance == null) 
		{
            return false;        
		}
        
		if (Instance.spellRelationship.ContainsKey(element)) 
		{
            return Instance.spellRelationship[element].enabled;
		}
		return false;
    }

    /// <summary>
    /// Returns elements in the fixed order Energy, Fire, Earth, Air, Water, Thunder; the list is
    /// empty when there is no instance, and the throwing getters are reached only after that check.
    /// </summary>
    public static List<Element> GetEnabledSpells() 
    {
        List<Element> l = new List<Element>();
        if (Instance == null) 
		{
            return l;
		}

        if (EnergyBolt.enabled) 
		{
            l.Add(Element.Energy);
		}

		if (FireWall.enabled) 
		{
            l.Add(Element.Fire);
		}

		if (Mud.enabled) 
		{
            l.Add(Element.Earth);
		}

		if (WaveOfAir.enabled) 
		{
            l.Add(Element.Air);
		}

		if (CrownOfIce.enabled) 
		{
            l.Add(Element.Water);
		}

		if (Thunder.enabled) 
		{
            l.Add(Element.Thunder);
		}
        return l;
    }
    #endregion State

	#region Ring
	/// <summary>
	/// Unlike the spell raise methods, the ring methods do not check Instance, so they fire even
	/// with no SkillManager present.
	/// </summary>
	public static void BeginBrokenRing(Element e) 
	{
		SoundFXManager.Play("General_Ring_Break", false);
		if (OnBrokenRingBegin != null) 
		{
			OnBrokenRingBegin(e);
		}
    }
	
	public static void FinishBrokenRing(Element e) 
	{
		if(OnBrokenRingFinish != null) 
		{
			OnBrokenRingFinish(e);
		}
    }
	
	/// <summary>
	/// The alert sound plays only when isNear is true, but listeners are told in both cases so they
	/// can clear the warning.
	/// </summary>
	public static void NearBrokenRing(Element e, bool isNear)
	{
		if (isNear) 
		{
			SoundFXManager.Play("General_Ring_Alert", false);
		}
		if (OnRingNearBreak != null) 
		{
			OnRingNearBreak(e, isNear);
		}
	}
	#endregion Ring
	#endregion Spells

	#region PowerUp

	#region PowerUpState
	/// <summary>
	/// A type with no mapped component is ignored. A pickup overwrites slot 0, so an earlier unused
	/// pickup is lost.
	/// </summary>
	public static void PowerUpPicked(PowerUp.Type type) 
	{
		if (Instance == null || !Instance.powerUpRelationship.ContainsKey(type)) 
		{
            return;
		}
		
		Debug.Log("PowerUpPickUP: " + type.ToString());

		PowerUp powerUp = Instance.powerUpRelationship[type];
		Instance.powerUps[0] = Instance.powerUpRelationship[type];

		if (OnPowerUpPicked != null) 
		{
			OnPowerUpPicked(powerUp);
		}

		// Charging Thunder takes effect at once on pickup, cast at (0, 0, 10) with the flag set to
		// true, instead of waiting for PowerUpUsed.
		if (type == PowerUp.Type.ChargingThunder) 
		{
			Vector3 pos = new Vector3(0,0,10);
			
			ChargingThunder.Cast(pos, true);
		}

	}

	/// <summary>
	/// Listeners are told before the amount changes and before the selection is cleared.
	/// </summary>
	public static void PowerUpUsed(PowerUp powerUp) 
	{
		if (Instance == null) 
		{
			return;
		}

		if (powerUp.type == PowerUp.Type.Rage)
		{
			Instance.underRageEffect = true;

			if(UIHudNew.Instance != null)
			{
				UIHudNew.Instance.EnableRageEffect(true);
			}
		}

		if (OnPowerUpUsed != null) 
		{
			OnPowerUpUsed(powerUp);
		}

		// Only extra slots (index 1 and up) use up an amount; a pickup in slot 0 and an unselected
		// state (-1) leave Amount unchanged.
		if (Instance.selectedIndex > 0) 
		{
			powerUp.Amount = powerUp.Amount - 1;
		}

		UnselectPowerUp();

		if (powerUp.type == PowerUp.Type.Rage)
		{
			// Invoke finds the method by its name, so renaming FinishRageEffect would stop the
			// effect from ever ending. The delay is noCooldownTime seconds, counted again from a
			// rage used while one is running.
			Instance.CancelInvoke("FinishRageEffect");
			Instance.Invoke("FinishRageEffect", Instance.rage.noCooldownTime);
		}
	}
	#endregion PowerUpState

	#region ExtraPowerUp
	public static void SelectPowerUp(int index)
	{
		if (Instance == null) 
		{
			return;
		}
		Debug.Log("[SkillManager] SelectPowerUp: index: " + index);
		Instance.selectedIndex = index;
	}

	public static void UnselectPowerUp()
	{
		if (Instance == null) 
		{
			return;
		}
		
		Instance.selectedIndex = INVALID_INDEX;
	}

	public static PowerUp[] GetPowerUps()
	{
		if (Instance == null) 
		{
			return null;
		}
		return Instance.powerUps;
	}

	/// <summary>
	/// Fills slots from index 1, so with three slots at most two extras fit; a type missing from
	/// powerUpRelationship throws KeyNotFoundException.
	/// </summary>
	public static void ExtrasPowerUp(List<PowerUp.Type> extras)
	{
		if (Instance == null) 
		{
			return;
		}
		int index = 1;
		foreach (PowerUp.Type type in extras)
		{
			Instance.powerUps[index] = Instance.powerUpRelationship[type];

			if (OnExtraPowerUpSelected != null) 
			{
				OnExtraPowerUpSelected(Instance.powerUps[index]);
			}

			index++;
		}
    }

	/// <summary>
	/// Charges every unlocked, enabled element spell by the same amount; Thunder is not charged
	/// here.
	/// </summary>
	public static void RagePowerUp(float charge)
	{		
		if (SkillManager.HasSpell(Element.Fire))
		{
			SkillManager.FireWall.Charge(charge);
		}
        if (SkillManager.HasSpell(Element.Energy))
        {
			SkillManager.EnergyBolt.Charge(charge);
        }
		if (SkillManager.HasSpell(Element.Earth))
		{
			SkillManager.Mud.Charge(charge);
		}
		if (SkillManager.HasSpell(Element.Water))
		{
			SkillManager.CrownOfIce.Charge(charge);        
		}
		if (SkillManager.HasSpell(Element.Air))
		{
			SkillManager.WaveOfAir.Charge(charge);
		}
	}

	#endregion ExtraPowerUp

    #endregion PowerUp

    #region PowerUp's properties
	/// <summary>
	/// Returns null for INVALID_INDEX or any index outside the slot array, and the slot can itself
	/// be null if nothing was stored there.
	/// </summary>
	public static PowerUp SelectedPowerUp
	{
		get
		{
			if(Instance == null)
			{
				return null;
			}

			if(Instance.selectedIndex >= 0 && Instance.selectedIndex < Instance.powerUps.Length)
			{
			return Instance.powerUps[Instance.selectedIndex];
			}
			else
			{
				return null;
			}
		}
	}

    public static CastleRepair CastleRepair
	{
		get
		{
			if(Instance == null)
			{
				return null;
			}

			return Instance.castleRepair;
		}
	}

	public static ChargingThunder ChargingThunder
	{
		get
		{
			if(Instance == null)
			{
				return null;
			}

			return Instance.chargingThunder;
		}
	}

	public static TimeStop TimeStop
	{
		get
		{
			if(Instance == null)
			{
				return null;
			}

			return Instance.timeStop;
		}
	}

	public static Food Food
	{
		get
		{
			if(Instance == null)
			{
				return null;
			}

			return Instance.food;
		}
	}

	public static Rage Rage
	{
		get
		{
			if(Instance == null)
			{
				return null;
			}

			return Instance.rage;
		}
	}

	public static bool UnderRageEffect
	{
		get
		{
			if(Instance == null)
			{
				return false;
			}

			return Instance.underRageEffect;
		}
	}
    #endregion PowerUp's properties

	#region MONO_BEHAVIOUR
	#region RESET_CYCLE
	/// <summary>
	/// Only spells that are present and enabled get their ResetObject component re-enabled, so
	/// OnGameInit runs SetSpells first to bring the enabled flags up to date.
	/// </summary>
	private void ResetSpell()
	{
		foreach (Spell spell in spellRelationship.Values) 
		{
			if(spell && spell.enabled) 
			{
				if(spell.GetComponent<ResetObject>() != null)
				{
					spell.GetComponent<ResetObject>().enabled = true;
				}
			}
		}
		
		underRageEffect = false;
		
		if(UIHudNew.Instance != null)
		{
			UIHudNew.Instance.EnableRageEffect(false);
		}
	}

	/// <summary>
	/// The second loop disables exactly the spells whose Spell.CanUse would be false: enabledOnWave
	/// above the unlocked stage and not equal to LevelToLoad + 1.
	/// </summary>
	private void SetSpells()
	{
		foreach (Spell spell in spellRelationship.Values) 
		{
			spell.enabled = true;
		}

		foreach (Spell spell in spellRelationship.Values) 
		{
			if (!spell) 
			{
				continue;
			}

			// For example, enabledOnWave 5 with CurrentStageUnlocked 3 and LevelToLoad 4 stays
			// enabled, because 5 equals 4 + 1.
			if((spell.enabledOnWave > GameProgress.CurrentStageUnlocked) 
			   && (spell.enabledOnWave != LevelParameter.LevelToLoad + 1)) 
			{
				spell.enabled = false;
			}
		}
	}

	/// <summary>
	/// Replaces the slot array instead of clearing it, so code still holding the array from
	/// GetPowerUps keeps the old slots.
	/// </summary>
	private void ResetPowerUp()
	{
		powerUps = new PowerUp[POWER_UP_NUMBER];
		underRageEffect = false;
		if(UIHudNew.Instance != null)
		{
			UIHudNew.Instance.EnableRageEffect(false);
		}

		UnselectPowerUp();
	}

	/// <summary>
	/// Invoked by name from PowerUpUsed after the rage delay.
	/// </summary>
	private void FinishRageEffect()
	{
		underRageEffect = false;
		if(UIHudNew.Instance != null)
		{
			UIHudNew.Instance.EnableRageEffect(false);
		}
	}

	private void OnGameLoaded()
	{
		// Don't need to do anything
	}
	private void OnGameUnloaded()
	{
		// Don't need to do anything
	}
	
	private void OnGameReset()
	{
		ResetPowerUp();
	}
	
	private void OnGameContinued()
	{
		ResetPowerUp();
	}

	/// <summary>
	/// The order matters: power-ups are cleared, progress decides which spells are enabled, and
	/// then only those enabled spells get their reset components turned on.
	/// </summary>
	private void OnGameInit()
	{
		ResetPowerUp();
		SetSpells();
		ResetSpell();
	}

	/// <summary>
	/// Spell.OnGameInit clears this flag again on each game init.
	/// </summary>
	private void OnMoonBegin(Element moonElement)
	{				
		spellRelationship[moonElement].disabledByMoon = true;
	}

	private void OnMoonEnd(Element moonElement)
	{				
		spellRelationship[moonElement].disabledByMoon = false;
	}
	
	#endregion RESET_CYCLE

	// PowerUps Actions
	public void PickCastleRepair()
	{
		PowerUpPicked(PowerUp.Type.CastleRepair);
	}
	
	public void PickChargingThunder()
	{
		PowerUpPicked(PowerUp.Type.ChargingThunder);
	}
	
	/// <summary>
	/// Infinite mana is the Rage power-up type.
	/// </summary>
	public void PickInfiniteMana()
	{
		PowerUpPicked(PowerUp.Type.Rage);
	}
	
	public void PickTimeStop()
	{
        PowerUpPicked(PowerUp.Type.TimeStop);
	}
	#endregion // MONO_BEHAVIOUR
}
