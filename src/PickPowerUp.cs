using UnityEngine;

/// <summary>
/// The pick-up a broken barrel leaves behind. While it is out (until removed) it is listed in
/// SkillManager.PickUps; a tap on it (the "OnTap" or "OnClick" message) picks its power-up into slot
/// 0 and removes it.
/// </summary>
public class PickPowerUp : MonoBehaviour
{
	public PowerUp.Type type;

	/// <summary>Seconds it stays out if nobody picks it (0: until picked).</summary>
	public float lifeTime = 0;

	/// <summary>Seconds between the pick and the removal, so a pressed animation can play.</summary>
	public float removeDelay = 0.5f;

	bool picked;
	float timeOut;

	void OnEnable()
	{
		// Pooled pick-ups come back through OnEnable, so the state starts over here.
		picked = false;
		timeOut = 0;
		if (SkillManager.Instance != null && !SkillManager.PickUps.Contains(this))
		{
			SkillManager.PickUps.Add(this);
		}
	}

	void OnDisable()
	{
		Unlist();
	}

	void OnDestroy()
	{
		Unlist();
	}

	void Update()
	{
		if (GameCycle.paused) return;

		timeOut += Time.deltaTime;
		if (picked)
		{
			if (timeOut >= removeDelay) Remove();
		}
		else if (lifeTime > 0 && timeOut >= lifeTime)
		{
			Remove();
		}
	}

	void OnTap()
	{
		Pick();
	}

	void OnClick()
	{
		Pick();
	}

	/// <summary>Gives the power-up to the player once; later taps do nothing.</summary>
	void Pick()
	{
		if (picked) return;

		picked = true;
		timeOut = 0;
		SkillManager.PowerUpPicked(type);

		if (removeDelay <= 0) Remove();
	}

	void Unlist()
	{
		if (SkillManager.Instance != null)
		{
			SkillManager.PickUps.Remove(this);
		}
	}

	void Remove()
	{
		Unlist();
		Spawner.Destroy(gameObject);
	}
}
