using UnityEngine;

public class UIDynamicHealth : MonoBehaviour
{
	public UIFilledSprite mainHealth;
	public UIFilledSprite secondLayerHealth;
	public float speed;
	public Color regenColor;
	public Color damageColor;
	public bool colorTest;
	
	protected UIFilledSprite instantLayer;
	protected UIFilledSprite timedLayer;
	protected float instantLayerAmount;
	protected float timedLayerAmount;
	
	protected bool decreaseHealth;
	
	protected virtual void OnEnable ()
	{
        UpdateHud (1, true);
		
		instantLayer = mainHealth;
		timedLayer = secondLayerHealth;
		decreaseHealth = true;
		if (StartsFull) {
			mainHealth.fillAmount = 1f;
			secondLayerHealth.fillAmount = 1f;
		}
	}
	
	/// <summary>True for a bar that shows both layers full each time it is enabled (the boss bars).</summary>
	protected virtual bool StartsFull { get { return false; } }
	
	/// <summary>
	/// Shows the life left as a fraction of the maximum: lower than before is damage, higher is
	/// regeneration.
	/// </summary>
	public void UpdateHud (float lifeFraction)
	{
		lifeFraction = Mathf.Clamp01 (lifeFraction);
		UpdateHud (lifeFraction, lifeFraction <= instantLayerAmount);
		// The layer that jumps is set here; HealthAnimation moves the other one after it.
		instantLayer.fillAmount = lifeFraction;
	}
	
	protected virtual void Update () {
		HealthAnimation (instantLayer, timedLayer);
	}
	
	/// <summary>
	/// Damage tints the second layer and lets it trail down. Regeneration lets the main layer trail
	/// up behind it.
	/// </summary>
	public virtual void UpdateHud(float amount, bool damage) {		
		if (damage) {
			secondLayerHealth.color = damageColor;
			instantLayer = mainHealth;
			timedLayer = secondLayerHealth;
			decreaseHealth = true;
		}
		else {
			secondLayerHealth.color = regenColor;
			instantLayer = secondLayerHealth;
			timedLayer = mainHealth;
			decreaseHealth = false;
		}
		
		instantLayerAmount = amount;
	}
	
	/// <summary>
	/// Moves the timed layer toward the target at speed per second. It can pass the target by one
	/// frame's step. Example: speed 0.5 takes it from 1 to 0.6 in 0.8 s.
	/// </summary>
	protected virtual void HealthAnimation (UIFilledSprite instantHud, UIFilledSprite timedHud)
	{
		timedLayerAmount = timedHud.fillAmount;

		if (decreaseHealth && (timedLayerAmount >= instantLayerAmount)) {
			timedLayerAmount -= Time.deltaTime * speed;
		}
		else if (!decreaseHealth && (timedLayerAmount <= instantLayerAmount)) {
			timedLayerAmount += Time.deltaTime * speed;
		}
		
		timedHud.fillAmount = timedLayerAmount;
	}
}
