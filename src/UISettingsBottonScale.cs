using UnityEngine;

/**
 * @en
 * @brief Class that represents the specific behaviour of a button of settings screen.
 * 
 * @ko
 * @brief Class que representa el comportamiento especifico del boton de la pantalla de settings.
 */
public class UISettingsBottonScale : UIButtonScaleSelection
{   
    public int _id;
    public UISettings parent;
    public UISprite background;
    public string m_normalSprite = "Btn_generic_up";
    public string m_highlightedSprite = "Btn_generic_selected";

	private void OnEnable()
	{
        // Only buttons with _id below 2 swap their background sprite; the others get scaling
        // alone.
        if(_id < 2)
        {
		    if(background == null)
		    {
			    background = GetComponentInChildren<UISprite>();
		    }
		    background.spriteName = m_normalSprite;
        }
	}
	
	public override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		// The other settings button is unpressed first, so only one stays highlighted.
		parent.UnpressSelectedButton(gameObject.GetComponent<UISettingsBottonScale>());
        if(_id < 2)
        {
            background.spriteName = m_highlightedSprite;
        }
	}

    public override void Unpressed()
    {
		base.Unpressed();
        if(_id < 2)
        {
		    background.spriteName = m_normalSprite;
        }
	}
}
