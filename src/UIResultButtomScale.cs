using UnityEngine;

/**
 * @en
 * @brief Class that represents the specific behaviour of a button of results screen.
 * 
 * @ko
 * @brief Class que representa el comportamiento especifico del boton de la pantalla de resultados.
 */
[ExecuteInEditMode]
public class UIResultButtomScale : UIButtonScaleSelection
{   
    public UIScreen parent;
    public int _id;
    public UISprite background;
    public string m_normalSprite = "Button_Up";
    public string m_highlightedSprite = "Button_Selected";

	private void OnEnable()
	{
		if(background == null)
		{
			background = GetComponentInChildren<UISprite>();
		}
		background.spriteName = m_normalSprite;
	}
	
	public override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if(isPressed) SoundFXManager.Play("Button_Select", false);
		
		// Without a cursor, a press only plays the sound and keeps the current sprite; the
		// highlight is applied on release, or on any press when a cursor is in use.
		if(isPressed && !RaltazoInput.useCursor)
			return;
		
		background.spriteName = m_highlightedSprite;
		
		// The parent screen unpresses its previously selected button so only one result button
		// stays highlighted.
		if(parent is UIResultsScreen)
			parent.GetComponent<UIResultsScreen>().UnpressSelectedButton(gameObject.GetComponent<UIResultButtomScale>());
		else if(parent is UIResultGate)
			parent.GetComponent<UIResultGate>().UnpressSelectedButton(gameObject.GetComponent<UIResultButtomScale>());
	}

    public override void Unpressed()
    {
		base.Unpressed();
		
		background.spriteName = m_normalSprite;
	}
}
