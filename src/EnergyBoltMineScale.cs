/*
 * Grows a target from almost flat in x and z back to its starting scale over a given duration.
 * SetDuration must run first; then Update adds a fixed step to x and z on each unpaused frame.
 */
using UnityEngine;

public class EnergyBoltMineScale : MonoBehaviour {
    public Transform target;

    float step;
    Vector3 cachedScale;
    Vector3 finalScale;

    void Update () {
        if (GameCycle.paused) return;

        if (cachedScale.x >= finalScale.x) return;

        cachedScale += new Vector3(step, 0, step);
        target.localScale = cachedScale;
    }

    public void SetDuration(float duration) {
        finalScale = target.localScale;

        // The step uses only this frame's deltaTime, so the timing holds only at a steady frame
        // rate: final x 2, duration 0.5 and deltaTime 0.02 give 0.08 per frame, about 25 frames.
        step = finalScale.x / duration * Time.deltaTime;
        cachedScale = new Vector3(0.00001f, 1, 0.00001f);
        enabled = true;
    }
}
