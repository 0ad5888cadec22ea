using UnityEngine;

/// <summary>
/// A shop item of a product: whether it is bought, what it costs and what it gives.
/// </summary>
public abstract class Item : MonoBehaviour {

    /// <summary>
    /// The product this item belongs to; set by the product in its Awake.
    /// </summary>
    [HideInInspector]
    public Product manager;

    public abstract bool Bought { get; }

    public abstract int Price { get; }

    public abstract float Reward { get; }
}
