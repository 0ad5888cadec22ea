/*
 * Disables touch-to-mouse emulation and snapshots Input.touches each physics step; GetTouch reads
 * that snapshot, which is null before the first step.
 */
using UnityEngine;

public class RaltazoInputFilter : MonoBehaviour
{
    public static Touch[] touches;

    void Awake()
    {
        Input.simulateMouseWithTouches = false;
    }

    void FixedUpdate()
    {
        touches = Input.touches.Clone() as Touch[];
    }

    public static Touch GetTouch(int index)
    {
        return touches[index];
    }
}
