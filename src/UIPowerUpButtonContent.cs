using UnityEngine;

/// <summary>
/// A power-up button of the tutorial screen: knows its power-up type and is shown or hidden as a
/// whole. The UIButtonMessage on the same object sends the click.
/// </summary>
[RequireComponent(typeof(UIButtonMessage))]
public class UIPowerUpButtonContent : MonoBehaviour
{
	public PowerUp.Type type;

	void Awake()
	{
		// The food button calls the food-cart tutorial's SpawnFoodCart once that tutorial retargets
		// it; the name is filled in here when the scene left it empty.
		UIButtonMessage button = GetComponent<UIButtonMessage>();
		if (button != null && type == PowerUp.Type.Food && string.IsNullOrEmpty(button.functionName))
		{
			button.functionName = "SpawnFoodCart";
		}
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
