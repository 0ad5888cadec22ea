/*
 * A levelled item: the level indexes prices and rewards. When the level equals prices.Count it
 * counts as bought, and Price and Reward return 0. With the default seven prices, level 2 costs
 * 15. Reward is also 0 when no rewards are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeItem : Item {

    public int level;
    public List<int> prices = new List<int>{5, 10, 15, 20, 25, 30, 35};
    [HideInInspector]
    public List<float> rewards;

    public override bool Bought{
        get {
            return Level == prices.Count;
        }
    }

    public override int Price {
        get {
            return Bought ? 0 : prices [Level];
        }
    }

    public override float Reward {
        get {
            return !Bought && rewards.Count > 0 ? rewards [Level] : 0;
        }
    }

    public int Level {
        get {
            return level;
        }
    }
}
