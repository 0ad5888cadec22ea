using System;
using System.Collections.Generic;
using UnityEngine;

public class WorkshopProduct : MonoBehaviour
{
	public int upgradeLevel;
	public String id;
	public Element spellElement;
	public List<WorkshopProduct.Upgrade> upgrades;

	public int UpgradePrice
	{
		get
		{
			// Price of the next level, or -1 at the top level; with three upgrades, level 1 costs
			// upgrades[2].price and level 2 gives -1.
			return (upgradeLevel < upgrades.Count - 1) ? upgrades[upgradeLevel + 1].price : -1;
		}
	}

	public int DowngradeReward
	{
		get
		{
			// Refunds what the current level cost; level 0 has nothing to sell back.
			return (upgradeLevel > 0) ? upgrades[upgradeLevel].price : -1;
		}
	}

	public int NextUnlockStage
	{
		get
		{
			int result = -1;
			// Scans in list order and returns the first stage still locked, or -1 when every stage
			// is unlocked.
			for (int i = 0; i < upgrades.Count; i++)
			{
				if (upgrades[i].stageToUnlock > GameProgress.CurrentStageUnlocked)
				{
					result = upgrades[i].stageToUnlock;
					break;
				}
			}
			return result;
		}
	}

	public bool Available
	{
		get
		{
			if (id == "castle")
			{
				// The castle counts as available once bought, or once its next upgrade's stage is
				// unlocked.
				return upgradeLevel > 0 || (upgradeLevel + 1 < upgrades.Count && upgrades[upgradeLevel + 1].stageToUnlock <= GameProgress.CurrentStageUnlocked);
			}
			return SkillManager.CanUse(spellElement);
		}
	}

	public bool CanUpgrade()
	{
		// The top-level test short-circuits, so upgrades[upgradeLevel + 1] is never read past the
		// end.
		return upgradeLevel != upgrades.Count - 1 && GameProgress.CurrentStageUnlocked >= upgrades[upgradeLevel + 1].stageToUnlock;
	}

	public bool CanUpgrade(int level)
	{
		return level != upgrades.Count - 1 && GameProgress.CurrentStageUnlocked >= upgrades[level + 1].stageToUnlock;
	}

	[System.Serializable]
	public class Upgrade
	{
		public int price;
		public int stageToUnlock;
	}
}
