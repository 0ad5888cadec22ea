using System;
using UnityEngine;

namespace UINamespace
{
	/// <summary>
	/// The workshop's state: the upgrade record of each spell ring and of the castle, and the gems.
	/// Gems are the stages won with three stars; the available gems are the ones not yet spent.
	/// Levels and available gems live in the save's workshopUpgradeInfo; the records are loaded
	/// from it and every change is written back to it (Save also stores it).
	/// </summary>
	public class Workshop : MonoBehaviour
	{
		public WorkshopProduct boltUpgrades;
		public WorkshopProduct fireUpgrades;
		public WorkshopProduct windUpgrades;
		public WorkshopProduct mudUpgrades;
		public WorkshopProduct iceUpgrades;
		public WorkshopProduct castleUpgrades;

		public static event Action OnUpgradesUpdated;
		public static event Action<int> OnGemsUpdated;

		static Workshop instance;

		// The save data the records were last loaded from; a new data object (a reset or a load)
		// makes them load again.
		SaveDataVita.SaveDataT loadedData;

		public static Workshop Instance
		{
			get
			{
				if (instance == null)
				{
					instance = (Workshop)FindObjectOfType(typeof(Workshop));
				}
				return instance;
			}
		}

		/// <summary>
		/// Gems earned so far: one for each stage won with three stars.
		/// </summary>
		public static int Gems
		{
			get
			{
				SaveDataVita.SaveDataT data = SaveGameVita.Data;
				return data != null ? data.workshopUpgradeInfo.gemsCount_total : 0;
			}
		}

		/// <summary>
		/// Gems that can still be spent. Never below 0; a change raises OnGemsUpdated.
		/// </summary>
		public static int AvailableGems
		{
			get
			{
				SaveDataVita.SaveDataT data = SaveGameVita.Data;
				return data != null ? data.workshopUpgradeInfo.gemsCount_Available : 0;
			}
			set
			{
				SaveDataVita.SaveDataT data = SaveGameVita.Data;
				if (data == null)
				{
					return;
				}
				int gems = Mathf.Max(0, value);
				data.workshopUpgradeInfo.gemsCount_Available = gems;
				if (OnGemsUpdated != null)
				{
					OnGemsUpdated(gems);
				}
			}
		}

		void Awake()
		{
			instance = this;
			GameCycle.OnGameLoaded += HandleOnGameLoaded;
			LoadIfSaveChanged();
		}

		void Start()
		{
			LoadIfSaveChanged();
			ApplySpellLevels();
		}

		void Update()
		{
			LoadIfSaveChanged();
		}

		void OnDestroy()
		{
			GameCycle.OnGameLoaded -= HandleOnGameLoaded;
			if (instance == this)
			{
				instance = null;
			}
		}

		void HandleOnGameLoaded()
		{
			LoadIfSaveChanged();
			ApplySpellLevels();
		}

		/// <summary>
		/// True when the record can go up one level: the stage that unlocks it is reached and
		/// enough gems are available for its price.
		/// </summary>
		public static bool CanUpgrade(string id)
		{
			WorkshopProduct product = Find(id);
			if (product == null || !HasLevel(product, product.upgradeLevel + 1))
			{
				return false;
			}
			int price = product.UpgradePrice;
			return product.CanUpgrade() && price >= 0 && AvailableGems >= price;
		}

		/// <summary>
		/// True when the upgrade to level + 1 is unlocked by the stage progress (gems aside).
		/// An unknown id or a level past the record gives false.
		/// </summary>
		public static bool CanUpgrade(string id, int level)
		{
			WorkshopProduct product = Find(id);
			if (product == null || level < 0 || !HasLevel(product, level + 1) || !HasLevel(product, product.upgradeLevel + 1))
			{
				return false;
			}
			return product.CanUpgrade(level);
		}

		public static bool CanDowngrade(string id)
		{
			WorkshopProduct product = Find(id);
			return product != null && product.upgradeLevel > 0;
		}

		/// <summary>
		/// Raises the level by one and pays its price.
		/// </summary>
		public static void Upgrade(string id)
		{
			if (!CanUpgrade(id))
			{
				return;
			}
			WorkshopProduct product = Find(id);
			int price = product.UpgradePrice;
			product.upgradeLevel++;
			Changed(product, -price);
			Debug.Log("Workshop: " + id + " up to level " + (product.upgradeLevel + 1) + " for " + price + " gems, " + AvailableGems + " left");
		}

		/// <summary>
		/// Lowers the level by one and gives back the price paid for it.
		/// </summary>
		public static void Downgrade(string id)
		{
			if (!CanDowngrade(id))
			{
				return;
			}
			WorkshopProduct product = Find(id);
			int refund = product.DowngradeReward;
			product.upgradeLevel--;
			Changed(product, Mathf.Max(0, refund));
			Debug.Log("Workshop: " + id + " down to level " + (product.upgradeLevel + 1) + ", " + refund + " gems back, " + AvailableGems + " left");
		}

		/// <summary>
		/// Writes every level and the gems into the save and stores it.
		/// </summary>
		public void Save()
		{
			SaveDataVita.SaveDataT data = SaveGameVita.Data;
			if (data == null)
			{
				return;
			}
			WriteLevels(data);
			loadedData = data;
			Debug.Log("Workshop saved: " + AvailableGems + " gems available");
			SaveGameVita.Instance.AutoSave();
		}

		static void Changed(WorkshopProduct product, int gemsDelta)
		{
			Workshop workshop = Instance;
			SaveDataVita.SaveDataT data = SaveGameVita.Data;
			if (workshop != null && data != null)
			{
				workshop.WriteLevels(data);
				workshop.loadedData = data;
			}
			if (workshop != null)
			{
				workshop.ApplySpellLevels();
			}
			AvailableGems = AvailableGems + gemsDelta;
			if (OnUpgradesUpdated != null)
			{
				OnUpgradesUpdated();
			}
		}

		static WorkshopProduct Find(string id)
		{
			Workshop workshop = Instance;
			if (workshop == null || string.IsNullOrEmpty(id))
			{
				return null;
			}
			workshop.LoadIfSaveChanged();
			foreach (WorkshopProduct product in workshop.Products)
			{
				if (product != null && product.id == id)
				{
					return product;
				}
			}
			return null;
		}

		static bool HasLevel(WorkshopProduct product, int level)
		{
			return product.upgrades != null && level >= 0 && level < product.upgrades.Count;
		}

		WorkshopProduct[] Products
		{
			get { return new WorkshopProduct[] { boltUpgrades, fireUpgrades, windUpgrades, mudUpgrades, iceUpgrades, castleUpgrades }; }
		}

		void LoadIfSaveChanged()
		{
			SaveDataVita.SaveDataT data = SaveGameVita.Data;
			if (data == null || data == loadedData)
			{
				return;
			}
			loadedData = data;
			SaveDataVita.WorkshopUpgradeInfoT info = data.workshopUpgradeInfo;
			Load(boltUpgrades, info.level_bolt);
			Load(fireUpgrades, info.level_fire);
			Load(windUpgrades, info.level_wind);
			Load(mudUpgrades, info.level_mud);
			Load(iceUpgrades, info.level_ice);
			Load(castleUpgrades, info.level_castle);
			ApplySpellLevels();
		}

		static void Load(WorkshopProduct product, int level)
		{
			if (product == null)
			{
				return;
			}
			int top = product.upgrades != null ? product.upgrades.Count - 1 : 0;
			product.upgradeLevel = Mathf.Clamp(level, 0, Mathf.Max(0, top));
		}

		void WriteLevels(SaveDataVita.SaveDataT data)
		{
			SaveDataVita.WorkshopUpgradeInfoT info = data.workshopUpgradeInfo;
			if (boltUpgrades != null) info.level_bolt = boltUpgrades.upgradeLevel;
			if (fireUpgrades != null) info.level_fire = fireUpgrades.upgradeLevel;
			if (windUpgrades != null) info.level_wind = windUpgrades.upgradeLevel;
			if (mudUpgrades != null) info.level_mud = mudUpgrades.upgradeLevel;
			if (iceUpgrades != null) info.level_ice = iceUpgrades.upgradeLevel;
			if (castleUpgrades != null) info.level_castle = castleUpgrades.upgradeLevel;
		}

		/// <summary>
		/// Gives each ring's spell the level of its record, when the spells are in the scene.
		/// </summary>
		void ApplySpellLevels()
		{
			SkillManager skills = (SkillManager)FindObjectOfType(typeof(SkillManager));
			if (skills == null)
			{
				return;
			}
			SetLevel(skills.energyBolt, boltUpgrades);
			SetLevel(skills.fireWall, fireUpgrades);
			SetLevel(skills.waveOfAir, windUpgrades);
			SetLevel(skills.mud, mudUpgrades);
			SetLevel(skills.crownOfIce, iceUpgrades);
		}

		static void SetLevel(Spell spell, WorkshopProduct product)
		{
			if (spell == null || product == null)
			{
				return;
			}
			if (spell.Level != product.upgradeLevel)
			{
				spell.Level = product.upgradeLevel;
			}
		}
	}
}
