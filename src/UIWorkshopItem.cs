/*
 * A clickable workshop item in the 3D scene. The screen assigns its id and availability, and
 * selection toggles its position and scale tweens along with its particle effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIWorkshopItem : MonoBehaviour
{
    public string itemName;

    /// <summary>
    /// Exactly one of this and lockedObject is active, following Available.
    /// </summary>
    public GameObject availableObject;

    public GameObject lockedObject;

    public List<ParticleSystem> selectedParticles;

    public List<GameObject> selectedFXObjects;

    /// <summary>
    /// Assigned by UIWorkshop in its Awake.
    /// </summary>
    private string id;

    /// <summary>
    /// Scale tween endpoints that ResetAfterOpening restores.
    /// </summary>
    private Vector3 selectRingFrom = new Vector3(0.75f, 0.75f, 0.75f);

    private Vector3 selectRingTo = new Vector3(1.3f, 1.3f, 1.3f);

    private TweenPosition tweenPos;

    private TweenScale tweenScale;

    private bool available;

    public string Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    public bool Available
    {
        get
        {
            return this.available;
        }
        set
        {
            this.available = value;
            this.availableObject.SetActive(this.available);
            this.lockedObject.SetActive(!this.available);
        }
    }

    /// <summary>
    /// Particles start off, so no item looks selected before the first selection.
    /// </summary>
    private void Awake()
    {
        this.tweenPos = base.GetComponent<TweenPosition>();
        this.tweenScale = base.GetComponent<TweenScale>();
        this.EnableParticles(false);
    }

    /// <summary>
    /// Toggle reverses each tween's direction, so Select and Deselect must alternate; UIWorkshop
    /// keeps this order by deselecting the previous item first.
    /// </summary>
    public void Select(Vector3 position, Vector3 scale)
    {
        this.tweenPos.Toggle();
        this.tweenScale.Toggle();
        this.EnableParticles(true);
    }

    public void Deselect()
    {
        this.tweenPos.Toggle();
        this.tweenScale.Toggle();
        this.EnableParticles(false);
    }

    /// <summary>
    /// Turns emission on or off for every listed particle system and shows or hides every FX
    /// object.
    /// </summary>
    private void EnableParticles(bool enable)
    {
        foreach (ParticleSystem particleSystem in this.selectedParticles)
        {
            particleSystem.enableEmission = enable;
        }
        foreach (GameObject gameObject in this.selectedFXObjects)
        {
            gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Puts the scale tween back to 0.75 to 1.3, clears its finish callback and stops it.
    /// </summary>
    private void ResetAfterOpening()
    {
        this.tweenScale.from = this.selectRingFrom;
        this.tweenScale.to = this.selectRingTo;
        this.tweenScale.eventReceiver = null;
        this.tweenScale.callWhenFinished = string.Empty;
        this.tweenScale.enabled = false;
        this.tweenScale.Reset();
    }
}
