/*
 * A confirmation-screen button that asks its parent screen to unpress the selected button on every
 * OnPress, then highlights itself. Enabling it and Unpressed restore the normal sprite.
 */
using UnityEngine;

public class UIConfirmationButtonScale : UIButtonScaleSelection
{
    public UIConfirmationScreen parent;
    public int _id;
    public UISprite background;
    public string m_normalSprite = "Btn_generic_up";
    public string m_highlightedSprite = "Btn_generic_selected";
    
    void OnEnable()
    {
        // Falls back to the first UISprite on this object or its children.
        if (background == null)
            background = GetComponentInChildren<UISprite>();
        background.spriteName = m_normalSprite;
    }

    public override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
            parent.UnpressSelectedButton(gameObject.GetComponent<UIConfirmationButtonScale>());
            background.spriteName = m_highlightedSprite;
    }

    public override void Unpressed()
    {
        base.Unpressed();
        background.spriteName = m_normalSprite;
    }
    
}
