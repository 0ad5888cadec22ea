/*
 * A help-screen button that tells the parent's UIHelpScreen component to unpress the selected
 * button on every OnPress, then highlights itself. Unpressed and enabling it restore the normal
 * sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHelpButtonScale : UIButtonScaleSelection
{
    public UIScreen parent;
    public UISlicedSprite buttonBG;
    public List<UILabel> labels;
    public string localizationKey;
    public int _id;
    public UISprite background;
    public string m_normalSprite = "Btn_generic_up";
    public string m_highlightedSprite = "Btn_generic_selected";
    
    void OnEnable()
    {
        if (background == null)
            background = GetComponentInChildren<UISprite>();
        background.spriteName = m_normalSprite;
    }

    public override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
            parent.GetComponent<UIHelpScreen>().UnpressSelectedButton(gameObject.GetComponent<UIHelpButtonScale>());
            // The select sound plays only on press down, while the highlight is also applied on
            // release.
            if(isPressed)
                SoundFXManager.Play("Button_Select", false);
            background.spriteName = m_highlightedSprite;
    }

    public override void Unpressed()
    {
        base.Unpressed();
        background.spriteName = m_normalSprite;
    }
    /// <summary>
    /// Shows the entry as locked: grey background, no collider so it takes no input, and "???" on
    /// every label.
    /// </summary>
    public void DisableButtonBG()
    {
        
        buttonBG.color = new Color(0.33f, 0.33f, 0.33f);
        gameObject.GetComponent<BoxCollider>().enabled = false;
        foreach (UILabel label in labels)
        {
            label.text = "???";
        }
    }

    /// <summary>
    /// Undoes DisableButtonBG. Every label gets the same localized text for localizationKey.
    /// </summary>
    public void EnableButtonBG()
    {
        buttonBG.color = new Color(1f, 1f, 1f);
        gameObject.GetComponent<BoxCollider>().enabled = true;
        foreach (UILabel label in labels)
        {
            label.text = Localization.Localize(localizationKey);
        }
    }
}
