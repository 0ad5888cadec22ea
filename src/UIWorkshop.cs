/*
 * Drives the workshop screen where the five spell rings and the castle are upgraded with gems.
 * Awake binds each scene item to an upgrade id and subscribes to the workshop's upgrade and gem
 * events. Open resets the panel, refreshes availability and plaques, and builds the list of
 * available items that arrow navigation cycles through. Mouse clicks, keys and controller buttons
 * all end in SelectItem, Place, Remove or Back, and each upgrade event redraws the selected item's
 * stat rows, gem row and level plaques. While the static LockInput is set, selecting, placing,
 * removing and leaving are all blocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIWorkshop : UIScreen
{
    /// <summary>
    /// Every label here shows the same gem count, set in HandleOnGemsUpdated.
    /// </summary>
    [SerializeField]
    private UILabel[] gemsLabel;

    /// <summary>
    /// All of these get the localized name of the selected item; BlankScreen empties them.
    /// </summary>
    [SerializeField]
    private UILabel[] selectedItemLabel;

    /// <summary>
    /// Stat rows by index: 0 is damage or castle life, 1 area, 2 mana regen, 3 mana pool, 4
    /// duration or knockback. UpdatePoints reads one value per row from five-entry lists, so this
    /// array must hold no more than five rows.
    /// </summary>
    [SerializeField]
    private UIWorkshopPoint[] points;

    /// <summary>
    /// Gem row shown for the five rings; UpdateLevel fills it.
    /// </summary>
    [SerializeField]
    private UIWorkshopPointGem[] itemLevel;

    /// <summary>
    /// Gem row shown for the castle; UpdateCastleLevel fills it and hides the ring row.
    /// </summary>
    [SerializeField]
    private UIWorkshopPointGem[] itemLevelCastle;

    [SerializeField]
    private GameObject itemLevelParent;

    [SerializeField]
    private GameObject itemLevelCastleParent;

    /// <summary>
    /// Camera used to turn mouse clicks into rays against the 3D items.
    /// </summary>
    [SerializeField]
    private Camera camera3DItens;

    /// <summary>
    /// Its local position and scale are passed to the item on selection.
    /// </summary>
    [SerializeField]
    private Transform selectedItemTransform;

    [SerializeField]
    private UIWorkshopItem energyItem;

    [SerializeField]
    private UIWorkshopItem fireItem;

    [SerializeField]
    private UIWorkshopItem airItem;

    [SerializeField]
    private UIWorkshopItem mudItem;

    [SerializeField]
    private UIWorkshopItem iceItem;
    
    [SerializeField]
    private UIWorkshopItem castleItem;

    /// <summary>
    /// Level plaque labels for each item, written as roman numerals by UpdateLevelLabel.
    /// </summary>
    [SerializeField]
    private UILabel[] energyItemLevelLabel;

    [SerializeField]
    private UILabel[] fireItemLevelLabel;

    [SerializeField]
    private UILabel[] airItemLevelLabel;

    [SerializeField]
    private UILabel[] mudItemLevelLabel;

    [SerializeField]
    private UILabel[] iceItemLevelLabel;
    
    [SerializeField]
    private UILabel[] castleItemLevelLabel;

    /// <summary>
    /// Snapshot of availableItemsList, taken on each navigation press.
    /// </summary>
    private UIWorkshopItem[] availableItemsArray;

    /// <summary>
    /// All six items in fixed order: bolt, fire, air, mud, ice, castle.
    /// </summary>
    private List<UIWorkshopItem> itemsList = new List<UIWorkshopItem>();

    /// <summary>
    /// Available items in the same order; arrow navigation wraps around this list.
    /// </summary>
    private List<UIWorkshopItem> availableItemsList = new List<UIWorkshopItem>();

    /// <summary>
    /// Null until the first selection; the stat panel stays blank while it is null.
    /// </summary>
    private UIWorkshopItem selectedItem;

    /// <summary>
    /// Static, so every instance shares it; Open sets it while the workshop tutorial is pending.
    /// </summary>
    public static bool LockInput = false;

    /// <summary>
    /// Screen that Back changes to.
    /// </summary>
    public static string returnScreen { get; set; }

    /// <summary>
    /// Ids are copied from the workshop's upgrade records, so each comparison against
    /// selectedItem.Id and each CanUpgrade call matches the right record.
    /// </summary>
    protected override void Awake()
    {
        this.energyItem.Id = UINamespace.Workshop.Instance.boltUpgrades.id;
        this.fireItem.Id = UINamespace.Workshop.Instance.fireUpgrades.id;
        this.airItem.Id = UINamespace.Workshop.Instance.windUpgrades.id;
        this.mudItem.Id = UINamespace.Workshop.Instance.mudUpgrades.id;
        this.iceItem.Id = UINamespace.Workshop.Instance.iceUpgrades.id;
        this.castleItem.Id = UINamespace.Workshop.Instance.castleUpgrades.id;
        this.itemsList.Add(this.energyItem);
        this.itemsList.Add(this.fireItem);
        this.itemsList.Add(this.airItem);
        this.itemsList.Add(this.mudItem);
        this.itemsList.Add(this.iceItem);
        this.itemsList.Add(this.castleItem);
        // The handlers are removed in OnDestroy; otherwise the static events would keep a
        // reference to this destroyed screen and call it.
        UINamespace.Workshop.OnUpgradesUpdated += this.HandleOnUpgradesUpdated;
        UINamespace.Workshop.OnGemsUpdated += this.HandleOnGemsUpdated;
        base.Awake();
    }

    private void OnDestroy()
    {
        UINamespace.Workshop.OnUpgradesUpdated -= this.HandleOnUpgradesUpdated;
        UINamespace.Workshop.OnGemsUpdated -= this.HandleOnGemsUpdated;
    }

    private void Update()
    {
        // Keyboard and mouse are ignored entirely while the shared interaction lock is on.
        if (LockInteraction.LockedInput())
        {
            return;
        }

        // D and S mirror the controller's Cross and Square: they upgrade and downgrade the
        // selected item.
        if (Input.GetKeyDown(KeyCode.D))
        {
            this.Place();
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            this.Remove();
        }

        // Arrow keys go through OnButtonPress, so they share its lock checks and wrap-around
        // navigation.
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            this.OnButtonPress(RaltazoInput.Button.LeftArrow);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            this.OnButtonPress(RaltazoInput.Button.RightArrow);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A click selects the item whose collider the ray hits within 1000 units; a click on
            // anything else leaves the selection unchanged.
            Ray ray = this.camera3DItens.ScreenPointToRay(Input.mousePosition);
            RaycastHit raycastHit;
            if (Physics.Raycast(ray, out raycastHit, 1000f))
            {
                UIWorkshopItem item = raycastHit.collider.GetComponent<UIWorkshopItem>();
                if (item != null)
                {
                    this.SelectItem(item);
                }
            }
        }
    }

    public override void Open()
    {
        // TUTORIAL LOGIC
        if (!SaveGameVita.Instance.saveDataVita.data.tutorialWorkshopIsDone)
        {
            // While the tutorial is not done, input is locked and the tutorial starts a tenth of a
            // second later.
            LockInput = true;
            Invoke("callTutorial", 0.1f);
        }

        SoundFXManager.PlayContinuous("Workshop_LabLoop");
        base.Open();
        // Clears the stat rows, gem row and name labels before the flags, plaques and gem count
        // are refreshed.
        this.BlankScreen();
        this.UpdateAvailableStatus();
        this.UpdateAllPlaques();
        this.HandleOnGemsUpdated(UINamespace.Workshop.AvailableGems);
        // Subscribed on each Open and removed in Close; an Open without a matching Close would
        // make each press run twice.
        RaltazoInput.Instance.OnButtonPress += this.OnButtonPress;
        
        // The list is rebuilt on each Open from the Available flags set just above.
        availableItemsList.Clear();
        foreach (var item in itemsList)
        {
            if (item.Available)
            {
                availableItemsList.Add(item);
            }
        }
    }
    
    /// <summary>
    /// Called by name through Invoke in Open, so renaming it breaks that call. It marks the
    /// tutorial done and saves before starting it, so the next Open does not offer it again.
    /// </summary>
    private void callTutorial()
    {
    	SaveGameVita.Instance.saveDataVita.data.tutorialWorkshopIsDone = true;
        SaveGameVita.Instance.AutoSave(null, false);
    	TutorialManager.StartTutorial("Tutorial/TutorialWorkshop");
    }

    public override void Close()
    {
        SoundFXManager.StopContinuous("Workshop_LabLoop");
        // Only cursor mode clears the list here; Open rebuilds it in either case.
        if (RaltazoInput.useCursor)
        {
            availableItemsList.Clear();
        }
        RaltazoInput.Instance.OnButtonPress -= this.OnButtonPress;
        base.Close();
    }

    /// <summary>
    /// Saves the workshop state and leaves to returnScreen. It then awards the achievement when all
    /// five rings, not the castle, are at upgrade level 4.
    /// </summary>
    private void Back()
    {
        if (LockInteraction.LockedInput())
        {
            return;
        }
        if (LockInput)
        {
            return;
        }

        SoundFXManager.Play("Button_Back", false);

        UINamespace.Workshop.Instance.Save();
        LoadingTurnOnOff.isFullscreenLoad = true;
        UIManager.ChangeToScreen(UIWorkshop.returnScreen, false);

        // Automate To Achievement 5 ring to 5
        bool allRingsAtTop = UINamespace.Workshop.Instance.boltUpgrades.upgradeLevel == 4
                           && UINamespace.Workshop.Instance.fireUpgrades.upgradeLevel == 4
                           && UINamespace.Workshop.Instance.windUpgrades.upgradeLevel == 4
                           && UINamespace.Workshop.Instance.iceUpgrades.upgradeLevel == 4
                           && UINamespace.Workshop.Instance.mudUpgrades.upgradeLevel == 4;
        if (allRingsAtTop)
        {
            AchievementManager.EarnAchievement("upgrade_5_ring_to_5");
        }
    }

    /// <summary>
    /// Handles controller buttons and, through Update, the arrow keys; both lock checks must pass
    /// before anything happens.
    /// </summary>
    private void OnButtonPress(RaltazoInput.Button button)
    {
        if (LockInteraction.LockedInput())
        {
            return;
        }
        if (LockInput)
        {
            return;
        }

        if (button == RaltazoInput.Button.PS_Cross)
        {
            this.Place();
        }

        if (button == RaltazoInput.Button.PS_Square)
        {
            this.Remove();
        }

        if (button == RaltazoInput.Button.PS_Circle)
        {
            this.Back();
        }

        // Cross, Square and Circle above work with or without the cursor; the arrows below need
        // cursor mode.
        if (!RaltazoInput.useCursor)
        {
            return;
        }

        // The first arrow press with nothing selected only selects the bolt ring, without moving.
        // The arrows are the last buttons of the enum.
        if (this.selectedItem == null)
        {
            if (button >= RaltazoInput.Button.LeftArrow)
            {
                this.SelectItem(this.energyItem);
            }
            return;
        }

        // If the selected item is not in the list, index stays 0 and navigation moves from the
        // first available item.
        int index = 0;
        availableItemsArray = availableItemsList.ToArray();
        for (int i = 0; i < availableItemsArray.Length; i++)
        {
            if (availableItemsArray[i].Id == this.selectedItem.Id)
            {
                index = i;
                break;
            }
        }

        // Example with four available items: index 3 becomes 4, and 4 % 4 gives 0, wrapping to the
        // first item.
        if (button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1)
        {
            index++;
            index %= availableItemsArray.Length;
            this.SelectItem(availableItemsArray[index]);
        }

        if (button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1)
        {
            // Example with four available items: index 0 becomes -1, which is below zero, so
            // adding the length 4 gives 3, the last item.
            index--;
            if (index >= 0)
            {
                index %= availableItemsArray.Length;            
            }
            else
            {
                index += availableItemsArray.Length;
            }
            this.SelectItem(availableItemsArray[index]);
        }
    }

    /// <summary>
    /// Returns early while locked, on null or on an unavailable item. Otherwise it deselects the
    /// old item first so its tweens toggle back, then selects the new one and redraws the panel.
    /// </summary>
    private void SelectItem(UIWorkshopItem item)
    {
        if (LockInput)
        {
            return;
        }

        if (item == null)
        {
            return;
        }

        if (!item.Available)
        {
            return;
        }

        SoundFXManager.Play("Workshop_Ring_Select", false);

        this.DeselectItem();
        this.selectedItem = item;
        this.selectedItem.Select(this.selectedItemTransform.localPosition, this.selectedItemTransform.localScale);
        this.UpdateSelectedItemInfo();
    }

    /// <summary>
    /// Leaves the old item selected while LockInput is set.
    /// </summary>
    private void DeselectItem()
    {
        if (LockInput)
        {
            return;
        }

        if (this.selectedItem == null)
        {
            return;
        }
        this.selectedItem.Deselect();
        this.selectedItem = null;
    }

    /// <summary>
    /// Fills the name labels, the five stat rows, the gem row and the level plaque for whichever
    /// item is selected. It is called on selection and after each upgrade event.
    /// </summary>
    private void UpdateSelectedItemInfo()
    {
        if (this.selectedItem == null)
        {
            return;
        }

        // UPDATE SELECTED ITEM INFO LABEL
        foreach (UILabel label in this.selectedItemLabel)
        {
            label.text = Localization.Localize(this.selectedItem.itemName);
        }

        // UPDATE GEM LABELS
        this.points[1].Label.text = Localization.Localize("workshop_area");
        this.points[2].Label.text = Localization.Localize("workshop_mana_regen");
        this.points[3].Label.text = Localization.Localize("workshop_mana_pool");

        // GENERIC ITEM
        if (this.selectedItem.Id == this.energyItem.Id)
        {
            // Current stat values in row order: damage, area, mana regen, mana pool, duration.
            List<int> values = new List<int>() { 
                SkillManager.EnergyBolt.WorkshopDamage, 
                SkillManager.EnergyBolt.WorkshopArea,
                SkillManager.EnergyBolt.WorkshopManaRegen, 
                SkillManager.EnergyBolt.WorkshopManaPool, 
                SkillManager.EnergyBolt.WorkshopDuration
            };
            // All-zero previews show no next-upgrade pips; they are replaced only when the item
            // can be upgraded.
            List<int> upgrades = new List<int>() { 
                0, 
                0, 
                0, 
                0, 
                0 
            };
            // CanUpgrade decides whether the next-level preview pips appear at all.
            if (UINamespace.Workshop.CanUpgrade(this.selectedItem.Id))
            {
                upgrades = new List<int>() { 
                    SkillManager.EnergyBolt.NextWorkshopDamage, 
                    SkillManager.EnergyBolt.NextWorkshopArea, 
                    SkillManager.EnergyBolt.NextWorkshopManaRegen, 
                    SkillManager.EnergyBolt.NextWorkshopManaPool, 
                    SkillManager.EnergyBolt.NextWorkshopDuration 
                };
            }

            UpdatePoints(values, upgrades);

            // Here the plaque comes from the workshop's upgrade level, while UpdateAllPlaques uses
            // the skill's level.
            UpdateLevel(UINamespace.Workshop.Instance.boltUpgrades.upgradeLevel, this.selectedItem.Id);
            UpdateLevelLabel(UINamespace.Workshop.Instance.boltUpgrades.upgradeLevel, energyItemLevelLabel); 
            
            // Rows 1 to 3 keep shared captions; only rows 0 and 4 are captioned per item.
            this.points[0].Label.text = Localization.Localize("workshop_damage");
            this.points[4].Label.text = Localization.Localize("workshop_duration");
            // Rows 1 to 4 are turned back on because the castle branch hides them.
            for (int i = 1; i < 5; i++)
            {
                this.points[i].gameObject.SetActive(true);
            }
        }
        else if (this.selectedItem.Id == this.fireItem.Id)
        {
            // Same layout as the bolt branch, using the fire wall's values and upgrade record.
            List<int> values = new List<int>() { 
                SkillManager.FireWall.WorkshopDamage, 
                SkillManager.FireWall.WorkshopArea, 
                SkillManager.FireWall.WorkshopManaRegen, 
                SkillManager.FireWall.WorkshopManaPool,
                SkillManager.FireWall.WorkshopDuration
            };
            List<int> upgrades = new List<int>() { 
                0, 
                0, 
                0, 
                0, 
                0 
            };
            if (UINamespace.Workshop.CanUpgrade(this.selectedItem.Id))
            {
                upgrades = new List<int>() { 
                    SkillManager.FireWall.NextWorkshopDamage, 
                    SkillManager.FireWall.NextWorkshopArea, 
                    SkillManager.FireWall.NextWorkshopManaRegen, 
                    SkillManager.FireWall.NextWorkshopManaPool, 
                    SkillManager.FireWall.NextWorkshopDuration 
                };
            }

            UpdatePoints(values, upgrades);

            UpdateLevel(UINamespace.Workshop.Instance.fireUpgrades.upgradeLevel, this.selectedItem.Id);
            UpdateLevelLabel(UINamespace.Workshop.Instance.fireUpgrades.upgradeLevel, fireItemLevelLabel);

            this.points[0].Label.text = Localization.Localize("workshop_damage");
            this.points[4].Label.text = Localization.Localize("workshop_duration");
            for (int i = 1; i < 5; i++)
            {
                this.points[i].gameObject.SetActive(true);
            }
        }
        else if (this.selectedItem.Id == this.airItem.Id)
        {
            List<int> values = new List<int>() { 
                SkillManager.WaveOfAir.WorkshopDamage, 
                SkillManager.WaveOfAir.WorkshopArea, 
                SkillManager.WaveOfAir.WorkshopManaRegen, 
                SkillManager.WaveOfAir.WorkshopManaPool, 
                SkillManager.WaveOfAir.WorkshopDuration
            };
            List<int> upgrades = new List<int>() { 
                0, 
                0, 
                0, 
                0, 
                0 
            };
            if (UINamespace.Workshop.CanUpgrade(this.selectedItem.Id))
            {
                upgrades = new List<int>() { 
                    SkillManager.WaveOfAir.NextWorkshopDamage, 
                    SkillManager.WaveOfAir.NextWorkshopArea, 
                    SkillManager.WaveOfAir.NextWorkshopManaRegen, 
                    SkillManager.WaveOfAir.NextWorkshopManaPool, 
                    SkillManager.WaveOfAir.NextWorkshopDuration 
                };
            }
            
            UpdatePoints(values, upgrades);

            UpdateLevel(UINamespace.Workshop.Instance.windUpgrades.upgradeLevel, this.selectedItem.Id);
            UpdateLevelLabel(UINamespace.Workshop.Instance.windUpgrades.upgradeLevel, airItemLevelLabel);

            this.points[0].Label.text = Localization.Localize("workshop_damage");
            // Only the air ring captions row 4 as knockback.
            this.points[4].Label.text = Localization.Localize("workshop_knockback");
            for (int i = 1; i < 5; i++)
            {
                this.points[i].gameObject.SetActive(true);
            }
        }
        else if (this.selectedItem.Id == this.mudItem.Id)
        {
            List<int> values = new List<int>() { 
                SkillManager.Mud.WorkshopDamage, 
                SkillManager.Mud.WorkshopArea, 
                SkillManager.Mud.WorkshopManaRegen, 
                SkillManager.Mud.WorkshopManaPool, 
                SkillManager.Mud.WorkshopDuration
            };
            List<int> upgrades = new List<int>() { 
                0, 
                0, 
                0, 
                0, 
                0 
            };
            if (UINamespace.Workshop.CanUpgrade(this.selectedItem.Id))
            {
                upgrades = new List<int>() { 
                    SkillManager.Mud.NextWorkshopDamage, 
                    SkillManager.Mud.NextWorkshopArea, 
                    SkillManager.Mud.NextWorkshopManaRegen, 
                    SkillManager.Mud.NextWorkshopManaPool, 
                    SkillManager.Mud.NextWorkshopDuration 
                };
            }

            UpdatePoints(values, upgrades);

            UpdateLevel(UINamespace.Workshop.Instance.mudUpgrades.upgradeLevel, this.selectedItem.Id);
            UpdateLevelLabel(UINamespace.Workshop.Instance.mudUpgrades.upgradeLevel, mudItemLevelLabel);

            this.points[0].Label.text = Localization.Localize("workshop_damage");
            this.points[4].Label.text = Localization.Localize("workshop_duration");
            for (int i = 1; i < 5; i++)
            {
                this.points[i].gameObject.SetActive(true);
            }
        }
        else if (this.selectedItem.Id == this.iceItem.Id)
        {
            List<int> values = new List<int>() { 
                SkillManager.CrownOfIce.WorkshopDamage,
                SkillManager.CrownOfIce.WorkshopArea, 
                SkillManager.CrownOfIce.WorkshopManaRegen, 
                SkillManager.CrownOfIce.WorkshopManaPool,
                SkillManager.CrownOfIce.WorkshopDuration
            };
            List<int> upgrades = new List<int>() { 
                0, 
                0, 
                0, 
                0, 
                0 
            };
            if (UINamespace.Workshop.CanUpgrade(this.selectedItem.Id))
            {
                upgrades = new List<int>() {
                    SkillManager.CrownOfIce.NextWorkshopDamage, 
                    SkillManager.CrownOfIce.NextWorkshopArea, 
                    SkillManager.CrownOfIce.NextWorkshopManaRegen, 
                    SkillManager.CrownOfIce.NextWorkshopManaPool, 
                    SkillManager.CrownOfIce.NextWorkshopDuration 
                };
            }

            UpdatePoints(values, upgrades);

            UpdateLevel(UINamespace.Workshop.Instance.iceUpgrades.upgradeLevel, this.selectedItem.Id);
            UpdateLevelLabel(UINamespace.Workshop.Instance.iceUpgrades.upgradeLevel, iceItemLevelLabel);

            this.points[0].Label.text = Localization.Localize("workshop_damage");
            this.points[4].Label.text = Localization.Localize("workshop_duration");
            for (int i = 1; i < 5; i++)
            {
                this.points[i].gameObject.SetActive(true);
            }
        }
        
        // CASTLE ITEM
        else if (this.selectedItem.Id == this.castleItem.Id)
        {
            // The castle shows only its level in row 0, with the next level as preview when it can
            // be upgraded; rows 1-4 are hidden.
            List<int> values = new List<int>() { 
                UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel, 0, 0, 0, 0
            };
            // Example: at level 2 with an upgrade allowed, the value is 2 and the preview is 3, so
            // pips 0 and 1 are full and pip 2 shows the preview.
            List<int> upgrades = new List<int>() { 
                UINamespace.Workshop.CanUpgrade(this.selectedItem.Id) ? UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel + 1 : 0, 0, 0, 0, 0
            };
            UpdatePoints(values, upgrades);
            // Switches to the castle gem row and hides the ring row.
            UpdateCastleLevel(UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel, this.selectedItem.Id);
            UpdateLevelLabel(UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel, castleItemLevelLabel);
            this.points[0].Label.text = Localization.Localize("workshop_castle_life");
            for (int i = 1; i < 5; i++)
            {
                this.points[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pairs each stat row with the value and preview at the same index; both lists must be at
    /// least as long as points.
    /// </summary>
    private void UpdatePoints(List<int> values, List<int> upgrades)
    {
        for (int i = 0; i < this.points.Length; i++)
        {
            this.points[i].Enable(values[i], upgrades[i]);
        }
    }

    /// <summary>
    /// Gems below level are shown full. Each higher gem is shown empty when CanUpgrade accepts that
    /// index for id, and locked otherwise. Example: level 2 on a five-gem row fills gems 0 and 1
    /// and tests gems 2 to 4.
    /// </summary>
    private void UpdateLevel(int level, string id = "")
    {
        this.itemLevelParent.SetActive(true);
        this.itemLevelCastleParent.SetActive(false);

        for (int i = 0; i < this.itemLevel.Length; i++)
        {
            if (i < level)
            {
                this.itemLevel[i].EnableAll();
            }
            else if (UINamespace.Workshop.CanUpgrade(id, i))
            {
                this.itemLevel[i].DisableAll();
            }
            else
            {
                this.itemLevel[i].LockAll();
            }
        }
    }

    /// <summary>
    /// Same rule as UpdateLevel, applied to the castle's gem row, with the ring row hidden instead.
    /// </summary>
    private void UpdateCastleLevel(int level, string id = "")
    {
        this.itemLevelCastleParent.SetActive(true);
        this.itemLevelParent.SetActive(false);

        for (int i = 0; i < this.itemLevelCastle.Length; i++)
        {
            if (i < level)
            {
                this.itemLevelCastle[i].EnableAll();
            }
            else if (UINamespace.Workshop.CanUpgrade(id, i))
            {
                this.itemLevelCastle[i].DisableAll();
            }
            else
            {
                this.itemLevelCastle[i].LockAll();
            }
        }
    }
    
    private void UpdateLevelLabel(int level, params UILabel[] levelLabels)
    {
        foreach(var label in levelLabels)
        {
            if (level == 0)
            {
                label.text = "I";
            }
            if (level == 1)
            {
                label.text = "II";
            }
            if (level == 2)
            {
                label.text = "III";
            }
            if (level == 3)
            {
                label.text = "IV";
            }
            if (level == 4)
            {
                label.text = "V";
            }
        }
    }

    /// <summary>
    /// The five ring plaques read the skills' current levels; the castle plaque reads its workshop
    /// upgrade level.
    /// </summary>
    private void UpdateAllPlaques()
    {
        UpdateLevelLabel(SkillManager.EnergyBolt.Level, energyItemLevelLabel);
        UpdateLevelLabel(SkillManager.FireWall.Level, fireItemLevelLabel);
        UpdateLevelLabel(SkillManager.WaveOfAir.Level, airItemLevelLabel);
        UpdateLevelLabel(SkillManager.Mud.Level, mudItemLevelLabel);
        UpdateLevelLabel(SkillManager.CrownOfIce.Level, iceItemLevelLabel);
        UpdateLevelLabel(UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel, castleItemLevelLabel);
    }

    /// <summary>
    /// Each item's Available setter also swaps its available and locked visuals.
    /// </summary>
    private void UpdateAvailableStatus()
    {
        this.energyItem.Available = UINamespace.Workshop.Instance.boltUpgrades.Available;
        this.fireItem.Available = UINamespace.Workshop.Instance.fireUpgrades.Available;
        this.airItem.Available = UINamespace.Workshop.Instance.windUpgrades.Available;
        this.iceItem.Available = UINamespace.Workshop.Instance.iceUpgrades.Available;
        this.mudItem.Available = UINamespace.Workshop.Instance.mudUpgrades.Available;
        this.castleItem.Available = UINamespace.Workshop.Instance.castleUpgrades.Available;
    }

    /// <summary>
    /// Zeroes every stat row, resets the ring gem row to level 0 and clears all captions and name
    /// labels; it leaves selectedItem as it is.
    /// </summary>
    private void BlankScreen()
    {
        for (int i = 0; i < this.points.Length; i++)
        {
            this.points[i].Enable(0, 0);
        }

        this.UpdateLevel(0);

        foreach (UIWorkshopPoint point in this.points)
        {
            point.Label.text = string.Empty;
        }

        foreach (UILabel label in this.selectedItemLabel)
        {
            label.text = string.Empty;
        }
    }

    /// <summary>
    /// Upgrades the selected item when the workshop allows it, otherwise plays the negative sound.
    /// Place itself does not redraw the panel; that happens in HandleOnUpgradesUpdated.
    /// </summary>
    private void Place()
    {
        if (LockInput)
        {
            return;
        }

        if (this.selectedItem == null)
        {
            return;
        }

        if (UINamespace.Workshop.CanUpgrade(this.selectedItem.Id))
        {
            UINamespace.Workshop.Upgrade(this.selectedItem.Id);
        }
        else
        {
            SoundFXManager.Play("Button_Negative", false);
        }
    }

    /// <summary>
    /// Mirror of Place: downgrades when allowed, with its own sound, and otherwise plays the
    /// negative sound.
    /// </summary>
    private void Remove()
    {
        if (LockInput)
        {
            return;
        }

        if (this.selectedItem == null)
        {
            return;
        }

        if (UINamespace.Workshop.CanDowngrade(this.selectedItem.Id))
        {
            SoundFXManager.Play("Workshop_Unequip_Gem", false);
            UINamespace.Workshop.Downgrade(this.selectedItem.Id);
        }
        else
        {
            SoundFXManager.Play("Button_Negative", false);
        }
    }

    /// <summary>
    /// Also called once from Open with the current gem count, so the labels are right before any
    /// event arrives.
    /// </summary>
    private void HandleOnGemsUpdated(int gems)
    {
        foreach (UILabel label in this.gemsLabel)
        {
            label.text = gems.ToString();
        }
    }

    /// <summary>
    /// Runs on each upgrade change: redraws the selected item's panel, which does nothing with no
    /// selection, and every plaque.
    /// </summary>
    private void HandleOnUpgradesUpdated()
    {
        this.UpdateSelectedItemInfo();
        this.UpdateAllPlaques();
    }
}
