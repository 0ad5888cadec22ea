/*
 * A gem in a level row that can be full, empty or locked, shown by swapping its sprite name and
 * caption color.
 */
using UnityEngine;

public class UIWorkshopPointGem : UIWorkshopPoint
{
    [SerializeField]
    private Color regularColor;

    [SerializeField]
    private Color lockedColor;

    private string fullSpriteName = "Sprite_RingLevelFull";

    private string lockedSpriteName = "Sprite_RingLevelLocked";

    /// <summary>
    /// The sprite name is set back to full because LockAll may have switched it to the locked
    /// sprite.
    /// </summary>
    public override void EnableAll()
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            this.full[i].enabled = true;
            this.full[i].spriteName = this.fullSpriteName;
        }
        this.label.color = this.regularColor;
    }

    public override void DisableAll()
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            this.full[i].enabled = false;
        }
        this.label.color = this.regularColor;
    }

    /// <summary>
    /// Locked gems stay visible, drawn with the locked sprite and color.
    /// </summary>
    public override void LockAll()
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            this.full[i].enabled = true;
            this.full[i].spriteName = this.lockedSpriteName;
        }
        this.label.color = this.lockedColor;
    }
}
