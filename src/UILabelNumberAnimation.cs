/*
 * Counts the labels up from the previous target to a new number over duration seconds after a
 * delay. It holds while timeScale is 0, then writes the exact target and calls the optional
 * callback. Text is always prefix, number and suffix joined by single spaces.
 */
using UnityEngine;
using System;

public class UILabelNumberAnimation : MonoBehaviour {

    public UILabel[] labels;
    public float duration;
    public float delay;

    Action endCallback;

    string prefix = string.Empty;
    string sufix = string.Empty;
    float currentNumber;
    int finalNumber;
    float currentDuration;
    float step = 1;
    float currentDelay;

    void Awake() {
        enabled = false;
        ResetScore();
    }

    public void Animate(string prefix, int number, string sufix, Action callback = null) {
        // The same target as last time is written at once, and no callback runs.
        if (number == finalNumber) {
            foreach (UILabel label in labels) {
                label.text = prefix + " " + number + " " + sufix;
            }
            return;
        }

        this.prefix = prefix;
        this.sufix = sufix;
        endCallback = callback;
        // The per-frame step uses this frame's deltaTime. Going from 100 to 200 with duration 1
        // and deltaTime 0.02 gives 2 per frame.
        step = (number - finalNumber)/duration * Time.deltaTime;
        // Counting starts from the previous target, not from a value shown mid-animation.
        currentNumber = finalNumber;
        finalNumber = number;
        currentDuration = duration;
        currentDelay = delay;
        enabled = true;
    }

    public void SetLabel(string prefix, int number, string sufix) {
        enabled = false;
        foreach (UILabel label in labels) {
            label.text = prefix + " " + number + " " + sufix;
        }
    }

    void Update() {
        currentDelay -= Time.deltaTime;
        if (currentDelay > 0 || Time.timeScale == 0) {
            return;
        }

        currentDuration -= Time.deltaTime;
        currentNumber += step;
        foreach (UILabel label in labels) {
            label.text = prefix + " " + (int)currentNumber + " " + sufix;
        }

        // A falling count never passes the overshoot test, so it ends only when the duration runs
        // out.
        if (currentDuration <= 0 || currentNumber > finalNumber) {
            enabled = false;
            foreach (UILabel label in labels) {
                label.text = prefix + " " + finalNumber + " " + sufix;
            }

            if (endCallback != null) {
                endCallback();
            }
        }
    }

    /// <summary>
    /// Only the text is blanked; finalNumber is kept, so the next Animate counts from the old
    /// target.
    /// </summary>
    public void ResetScore() {
        foreach (UILabel label in labels) {
            label.text = string.Empty;
        }
    }
}
