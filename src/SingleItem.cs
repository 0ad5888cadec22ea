/*
 * A one-time item: once bought is set, Price and Reward both return 0; before that, they return
 * the configured values.
 */
using UnityEngine;

public class SingleItem : Item {

    public bool bought;
    public int price;
    [HideInInspector]
    public float reward;

    public override bool Bought{
        get {
            return bought;
        }
    }

    public override int Price {
        get {
            return Bought ? 0 : price;
        }
    }

    public override float Reward {
        get {
            return Bought ? 0 : reward;
        }
    }
}
