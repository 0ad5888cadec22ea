/// <summary>
/// A shop product that owns items and is told when one of them is purchased.
/// </summary>
public interface Product {

    /// <summary>
    /// Called with the purchased item's short name (such as "Spell_Item1").
    /// </summary>
    void Purchase(string shortName);
}
