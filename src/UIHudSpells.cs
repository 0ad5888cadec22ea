using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spell part of the HUD, as the tutorial screen has its own: each spell's ring
/// (UISpellsContent; by default the rings under this object) shows its mana or thunder cooldown
/// (emptied by a cast, filling, full again) and its broken ring; the ring itself shows the
/// near-break alert and the moon's eclipse. Nothing changes on the rings while rage is on. While the
/// HUD is open, the thunder button (UseThunder, or F5) casts the thunder and F1-F3 select the
/// power-up held in slot 0-2, which the next tap on the field casts.
/// </summary>
public class UIHudSpells : MonoBehaviour
{
	public List<UISpellsContent> rings = new List<UISpellsContent>();

	void Awake()
	{
		if (rings.Count == 0) rings.AddRange(GetComponentsInChildren<UISpellsContent>(true));
	}

	void OnEnable()
	{
		SkillManager.OnCooldownInit += OnCooldownInit;
		SkillManager.OnCooldownUpdated += OnCooldownUpdated;
		SkillManager.OnCooldownFinished += OnCooldownFinished;
		SkillManager.OnBrokenRingBegin += OnBrokenRingBegin;
		SkillManager.OnBrokenRingFinish += OnBrokenRingFinish;
	}

	void OnDisable()
	{
		SkillManager.OnCooldownInit -= OnCooldownInit;
		SkillManager.OnCooldownUpdated -= OnCooldownUpdated;
		SkillManager.OnCooldownFinished -= OnCooldownFinished;
		SkillManager.OnBrokenRingBegin -= OnBrokenRingBegin;
		SkillManager.OnBrokenRingFinish -= OnBrokenRingFinish;
	}

	void Update()
	{
		// The keys belong to the HUD: not while another screen (a tutorial's, the pause) is up.
		if (UIHudNew.Instance == null || !UIHudNew.Instance.gameObject.activeInHierarchy) return;
		if (!GameCycle.playing || GameCycle.paused || LockInteraction.LockedInput()) return;
		if (Input.GetKeyDown(KeyCode.F5)) UseThunder();
		for (int slot = 0; slot < 3; slot++)
		{
			if (Input.GetKeyDown(KeyCode.F1 + slot)) SelectPowerUp(slot);
		}
	}

	/// <summary>The thunder button's message.</summary>
	public void UseThunder()
	{
		SkillManager.OnThunderClicked();
	}

	/// <summary>Selects the power-up in slot (when it holds one): the next tap casts it there.</summary>
	public void SelectPowerUp(int slot)
	{
		PowerUp[] slots = SkillManager.GetPowerUps();
		if (slots == null || slot < 0 || slot >= slots.Length || slots[slot] == null) return;
		SkillManager.SelectPowerUp(slot);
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
}
