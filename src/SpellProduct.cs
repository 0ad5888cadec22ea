/*
 * On Awake, sets this product as the manager of every Item found on this object or its children.
 * Purchase switches on the second underscore-separated part of shortName. For example,
 * "Fire_Upgrade" gives "Upgrade".
 */
using UnityEngine;

public class SpellProduct : MonoBehaviour, Product {

    public Spell spell;
    public SingleItem item1;
    public SingleItem item2;
    public SingleItem item3;
    public UpgradeItem upgrade;

    void Awake () {
        Item[] children = GetComponentsInChildren<Item> ();
        foreach (Item child in children) {
            child.manager = this;
        }

    }

    public void Purchase(string shortName) {
        string shortNameSplit = shortName.Split ('_')[1];
        switch (shortNameSplit) {
            case "Item1":
                break;
            case "Item2":
                break;
            case "Item3":
                break;
            case "Upgrade":
                break;
        }
    }

}
