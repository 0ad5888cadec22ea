using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-stage HUD screen ("HUD", and "HUD_K" for the keyboard layout). Each time it opens it
/// raises OnHudOpened. It shows the castle's life with a trailing bar (UIDynamicHealth), the
/// combos (ComboFeedback) and the score counting up to GameManager.Score. Its spell rings
/// (UISpellsContent) show each spell's mana or thunder cooldown and broken ring; nothing changes on
/// them while rage is on, and when it ends they show the spells as they are then. While it is open, its thunder button (UseThunder) casts the thunder and its
/// power-up buttons (UsePowerUp) select the slot that holds their power-up, which the next tap on the
/// field casts; in the pad layout the pad's buttons do the same, read as on the tutorial screen.
/// </summary>
public class UIHudNew : UIScreen
{
	public static UIHudNew Instance { get; private set; }

	/// <summary>Raised every time a HUD screen opens.</summary>
	public static event Action OnHudOpened;

	public UIDynamicHealth castleHealth;
	public ComboFeedback combo;
	public UILabelNumberAnimation score;
	/// <summary>The HUD's visible panel (ShowPanel hides it under other screens).</summary>
	public GameObject panel;
	public GameObject rageEffect;
	public string scorePrefix = string.Empty;
	public List<UISpellsContent> rings = new List<UISpellsContent>();

	bool rage;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		Castle.OnLifeChanged += OnCastleLifeChanged;
		GameManager.OnScoreChanged += OnScoreChanged;
		GameManager.OnComboChanged += OnComboChanged;
		GameManager.OnComboFinished += OnComboFinished;
		SkillManager.OnCooldownInit += OnCooldownInit;
		SkillManager.OnCooldownUpdated += OnCooldownUpdated;
		SkillManager.OnCooldownFinished += OnCooldownFinished;
		SkillManager.OnBrokenRingBegin += OnBrokenRingBegin;
		SkillManager.OnBrokenRingFinish += OnBrokenRingFinish;
		if (rageEffect) rageEffect.SetActive(false);
	}

	void OnDestroy()
	{
		if ((object)Instance == this) Instance = null;
		if (RaltazoInput.Instance != null) RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		Castle.OnLifeChanged -= OnCastleLifeChanged;
		GameManager.OnScoreChanged -= OnScoreChanged;
		GameManager.OnComboChanged -= OnComboChanged;
		GameManager.OnComboFinished -= OnComboFinished;
		SkillManager.OnCooldownInit -= OnCooldownInit;
		SkillManager.OnCooldownUpdated -= OnCooldownUpdated;
		SkillManager.OnCooldownFinished -= OnCooldownFinished;
		SkillManager.OnBrokenRingBegin -= OnBrokenRingBegin;
		SkillManager.OnBrokenRingFinish -= OnBrokenRingFinish;
	}

	static bool Usable { get { return GameCycle.playing && !GameCycle.paused && !LockInteraction.LockedInput(); } }

	/// <summary>The thunder button's message.</summary>
	public void UseThunder()
	{
		if (Usable) SkillManager.OnThunderClicked();
	}

	/// <summary>A power-up button's message: the button's power-up type is selected.</summary>
	public void UsePowerUp(GameObject button)
	{
		SelectPowerUp(button.GetComponent<UIPowerUpButtonContent>().type);
	}

	/// <summary>Selects the slot that holds a power-up of the type (when one does): the next tap casts it there.</summary>
	void SelectPowerUp(PowerUp.Type type)
	{
		PowerUp[] slots = SkillManager.GetPowerUps();
		if (!Usable || slots == null) return;
		int slot = Array.FindIndex(slots, p => p != null && p.type == type);
		if (slot >= 0) SkillManager.SelectPowerUp(slot);
	}

	/// <summary>The pad layout's buttons: R1/R2 the thunder; the power-ups by type, with the face buttons, or the arrows with the cursor.</summary>
	void OnButtonPress(RaltazoInput.Button button)
	{
		if (SaveGameVita.Data.pcUseKeyboard) return;
		if (button == RaltazoInput.Button.PS_R2 || button == RaltazoInput.Button.PS_R1) UseThunder();
		if (RaltazoInput.useCursor)
		{
			if (button == RaltazoInput.Button.DownArrow) SelectPowerUp(PowerUp.Type.TimeStop);
			if (button == RaltazoInput.Button.UpArrow) SelectPowerUp(PowerUp.Type.Rage);
			if (button == RaltazoInput.Button.LeftArrow) SelectPowerUp(PowerUp.Type.Food);
			if (button == RaltazoInput.Button.RightArrow) SelectPowerUp(PowerUp.Type.CastleRepair);
		}
		else
		{
			if (button == RaltazoInput.Button.PS_Cross) SelectPowerUp(PowerUp.Type.TimeStop);
			if (button == RaltazoInput.Button.PS_Triangle) SelectPowerUp(PowerUp.Type.Rage);
			if (button == RaltazoInput.Button.PS_Square) SelectPowerUp(PowerUp.Type.Food);
			if (button == RaltazoInput.Button.PS_Circle) SelectPowerUp(PowerUp.Type.CastleRepair);
		}
	}

	UISpellsContent Ring(Element element)
	{
		if (SkillManager.UnderRageEffect) return null;
		return rings.Find(r => r != null && r.Element == element);
	}

	void OnCooldownInit(Element element)
	{
		UISpellsContent ring = Ring(element);
		if (ring != null) ring.InitCooldown();
	}

	void OnCooldownUpdated(Element element, float percent)
	{
		UISpellsContent ring = Ring(element);
		if (ring != null) ring.SetFillAmount(percent);
	}

	void OnCooldownFinished(Element element)
	{
		UISpellsContent ring = Ring(element);
		if (ring != null && ring.IsActive) ring.FinishCooldown();
	}

	void OnBrokenRingBegin(Element element)
	{
		UISpellsContent ring = Ring(element);
		if (ring != null) ring.SetBroken(true);
	}

	void OnBrokenRingFinish(Element element)
	{
		UISpellsContent ring = Ring(element);
		if (ring != null) ring.SetBroken(false);
	}

	public override void Open()
	{
		base.Open();
		Instance = this;
		ShowPanel(true);
		Refresh();
		if (RaltazoInput.Instance != null)
		{
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
			RaltazoInput.Instance.OnButtonPress += OnButtonPress;
		}
		if (OnHudOpened != null) OnHudOpened();
	}

	public override void Close()
	{
		base.Close();
		if (RaltazoInput.Instance != null) RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
	}

	/// <summary>Shows the current castle life and score at once.</summary>
	void Refresh()
	{
		Castle castle = GameManager.Castle;
		if (castleHealth && castleHealth.mainHealth && castleHealth.secondLayerHealth)
		{
			float fraction = castle ? castle.LifeFraction : 1f;
			castleHealth.mainHealth.fillAmount = fraction;
			castleHealth.secondLayerHealth.fillAmount = fraction;
			castleHealth.UpdateHud(fraction, true);
		}
		if (score) score.SetLabel(scorePrefix, GameManager.Score, string.Empty);
		EnableRageEffect(rage);
	}

	public void ShowPanel(bool show)
	{
		if (panel) panel.SetActive(show);
	}

	public void EnableRageEffect(bool enable)
	{
		bool ended = rage && !enable;
		rage = enable;
		if (rageEffect) rageEffect.SetActive(enable);
		if (ended) RefreshRings();
	}

	/// <summary>Shows each spell's mana or thunder cooldown as it is now (the updates during rage were dropped).</summary>
	void RefreshRings()
	{
		string shown = "HUD rings after rage:";
		foreach (ManaSpell spell in new ManaSpell[] { SkillManager.EnergyBolt, SkillManager.FireWall, SkillManager.Mud, SkillManager.WaveOfAir, SkillManager.CrownOfIce })
		{
			if (spell) shown += RefreshRing(spell.SpellType, spell.MyMana.CurrentMana);
		}
		if (SkillManager.Thunder) shown += RefreshRing(Element.Thunder, SkillManager.Thunder.getCooldown().Percent);
		Debug.Log(shown);
	}

	string RefreshRing(Element element, float percent)
	{
		if (!SkillManager.HasSpell(element)) return string.Empty;
		if (percent >= 1f)
		{
			OnCooldownFinished(element);
		}
		else
		{
			OnCooldownInit(element);
			OnCooldownUpdated(element, percent);
		}
		return " " + element + " " + percent.ToString("0.00");
	}

	/// <summary>The bar that takes the change jumps to it (the main one on damage, the second on
	/// repair); UIDynamicHealth lets the other one trail behind.</summary>
	void OnCastleLifeChanged(float fraction, bool damage)
	{
		if (!castleHealth || !castleHealth.mainHealth || !castleHealth.secondLayerHealth) return;
		castleHealth.UpdateHud(fraction, damage);
		if (damage) castleHealth.mainHealth.fillAmount = fraction;
		else castleHealth.secondLayerHealth.fillAmount = fraction;
	}

	void OnScoreChanged(int value)
	{
		if (!score) return;
		if (value == 0) score.SetLabel(scorePrefix, 0, string.Empty);
		else score.Animate(scorePrefix, value, string.Empty);
	}

	void OnComboChanged(int points, int multiplier)
	{
		if (combo && combo.multipliers.Count > 0)
			combo.UpdateScore(points, multiplier - 1, GameManager.ComboTime);
	}

	void OnComboFinished(int points, int multiplier)
	{
		if (combo && combo.multipliers.Count > 0) combo.FinishedCombo();
	}
}
