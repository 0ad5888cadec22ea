/*
 * A row of pips with a caption: full sprites show the current amount, and preview sprites show
 * what the next upgrade would add. UIWorkshop uses it for stat rows, and the gem subclass uses it
 * for level rows, through the virtual Enable, EnableAll, DisableAll and LockAll.
 */
using UnityEngine;

public class UIWorkshopPoint : MonoBehaviour
{
    [SerializeField]
    protected UILabel label;

    [SerializeField]
    protected UISprite[] full;

    /// <summary>
    /// Indexed in step with full, so it must be at least as long.
    /// </summary>
    [SerializeField]
    protected UISprite[] nextUpgrades;

    public UILabel Label
    {
        get
        {
            return this.label;
        }
    }

    /// <summary>
    /// Fills the first amount pips and hides every preview; an amount of zero or less leaves every
    /// pip empty.
    /// </summary>
    public virtual void Enable(int amount)
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            if (i < amount)
            {
                this.full[i].enabled = true;
            }
            else
            {
                this.full[i].enabled = false;
            }
            this.nextUpgrades[i].enabled = false;
        }
    }

    /// <summary>
    /// Pips below amount are full; pips from amount up to upgrade show the preview. Example: amount
    /// 2, upgrade 4 gives pips 0-1 full and 2-3 preview. A preview pip hides its full sprite.
    /// </summary>
    public virtual void Enable(int amount, int upgrade)
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            if (i < amount)
            {
                this.full[i].enabled = true;
                this.nextUpgrades[i].enabled = false;
            }
            else if (i < upgrade)
            {
                this.full[i].enabled = false;
                this.nextUpgrades[i].enabled = true;
            }
            else
            {
                this.full[i].enabled = false;
                this.nextUpgrades[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// EnableAll and DisableAll touch only the full sprites and leave the previews as they are.
    /// </summary>
    public virtual void EnableAll()
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            this.full[i].enabled = true;
        }
    }

    public virtual void DisableAll()
    {
        for (int i = 0; i < this.full.Length; i++)
        {
            this.full[i].enabled = false;
        }
    }

    public virtual void LockAll()
    {
    }
}
