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
