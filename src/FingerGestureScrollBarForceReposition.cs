/*
 * Makes a finger drag steer a UIScrollBar1: each move message whose screen position is more than
 * two pixels from the last one used is passed to the scroll bar's Reposition. IsHudPoint finds the
 * camera for the "2D UI" layer once, caches it, and casts a ray from a screen point through that
 * camera against backgroundCollider only.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class FingerGestureScrollBarForceReposition : MonoBehaviour
{
    public UIScrollBar1 scrollBar;
    private int FingerMoving = -1;

    public Collider backgroundCollider;

    private Vector2 lastScreenPosition;
    Camera cam;

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    void OnFingerMove(int finger, Vector2 screenPosition)
    {
        // sqrMagnitude above 4 means a distance above 2 pixels. From (0,0), a move to (1,1) gives
        // 2 and is ignored, while (2,1) gives 5 and repositions. lastScreenPosition starts at
        // (0,0).
        if ((lastScreenPosition - screenPosition).sqrMagnitude > 4)
        {
            scrollBar.Reposition(screenPosition);
            lastScreenPosition = screenPosition;
        }
    }

    bool isInsideBackgroundCollider(Vector2 ScreenPoint)
    {
        return false;
    }

    void Update()
    {
    }

    private bool IsHudPoint(Vector2 fingerPos)
    {
        RaycastHit hit;
        return IsHudPoint(fingerPos, out hit);
    }

    private bool IsHudPoint(Vector2 fingerPos, out RaycastHit raycastHit)
    {
        raycastHit = new RaycastHit();

        if (cam == null)
        {
            cam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("2D UI"));
        }

        if (!cam)
        {
            return false;
        }

        Ray ray = cam.ScreenPointToRay(fingerPos);

        if (backgroundCollider.Raycast(ray, out raycastHit, float.PositiveInfinity))
        {
            return true;
        }

        return false;
    }
}
