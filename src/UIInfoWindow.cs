/*
 * Fills the labels of an info popup for one element and marks that element as selected.
 * Localization keys are built from a fixed prefix plus the element's nameKey.
 */
using UnityEngine;

/**
 * @en
 * @brief Information window for krinkles.
 * 
 * @ko
 * @brief Ventana de información de los krinkles.
 */
public class UIInfoWindow : MonoBehaviour
{
    public UILabel title;
    public UILabel titleStroke;
    public UILabel description;
    public UILabel resistance;
    public UILabel resistanceIcon;
    private string nameKey = "levelSelection_krinklepopup_text";

    public void SetInfoWindow(InfoKrinkle krinkle)
    {
        krinkle.EnableKrinkleSelect();
        // With nameKey "fire" this gives "levelSelection_krinklepopup_text_name_fire", and the
        // next line gives "..._desc_fire".
        string titleKey = nameKey + "_name_" + krinkle.nameKey;
        string descKey = nameKey + "_desc_" + krinkle.nameKey;
        
        title.text = Localization.Localize(titleKey);
        titleStroke.text = Localization.Localize(titleKey);
        description.text = Localization.Localize(descKey);
        // An empty resistance clears both labels, so the text from a previously shown element does
        // not stay.
        if (krinkle.resistance != string.Empty)
        {
            resistance.text = Localization.Localize("levelSelection_krinklepopup_text_resistance");
            resistanceIcon.text = krinkle.resistance;
        }
        else
        {
            resistance.text = string.Empty;
            resistanceIcon.text = string.Empty;
        }
    }
}
