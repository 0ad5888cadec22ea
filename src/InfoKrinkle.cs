/*
 * Shows or hides a list of border mesh renderers to mark one element as selected. It adds itself
 * to PreviewBehavior's infoKrinkleList on Start and removes itself on destroy. The infoEnable flag
 * means a disable only touches the renderers after a selection was turned on.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * @en
 * @brief Visual behaviour for element. 
 *
 * @ko
 * @brief Comportamiento visual para el elemento.
 */
public class InfoKrinkle : MonoBehaviour
{
    public List<MeshRenderer> borderMaterial;
    public string nameKey;
    public string resistance;
    /// <summary>
    /// Only EnableKrinkleSelect sets this, so DisableKrinkleSelect on an unselected element does
    /// nothing.
    /// </summary>
    private bool infoEnable;

    private void Awake()
    {
        // Borders start hidden before the element registers itself in Start.
        DisableBorderMaterial();
    }

    private void Start()
    {
        PreviewBehavior.Instance.infoKrinkleList.Add(this);
    }

    public void EnableKrinkleSelect()
    {
        // DisableKrinkleList runs before this border turns on, so whatever it switches off happens
        // first and cannot hide this element afterwards.
        PreviewBehavior.Instance.DisableKrinkleList();
        EnableBorderMaterial();
        infoEnable = true;
    }

    public void DisableKrinkleSelect()
    {
        if (infoEnable)
        {
            infoEnable = false;
            DisableBorderMaterial();
        }
    }

    private void DisableBorderMaterial()
    {
        if (borderMaterial != null && borderMaterial.Count > 0)
        {
            foreach (MeshRenderer mr in borderMaterial)
            {
                mr.enabled = false;
            }
        }
    }

    private void EnableBorderMaterial()
    {
        if (borderMaterial != null && borderMaterial.Count > 0)
        {
            foreach (MeshRenderer mr in borderMaterial)
            {
                mr.enabled = true;
            }
        }
    }

    void OnDestroy()
    {
        // Instance is checked first because OnDestroy can run when it is null.
        if (PreviewBehavior.Instance != null)
        {
            if (PreviewBehavior.Instance.infoKrinkleList.Contains(this))
            {
                PreviewBehavior.Instance.infoKrinkleList.Remove(this);
            }
        }
    }
}
