/*
 * Keeps an Animator stopped and disabled until Animate is called. Update then counts down the
 * delay, waiting longer while timeScale is 0. It then enables the child widgets and the animator
 * and clears the stop flag. A coroutine calls the callback after the end of the frame plus the
 * current state's length. Skip sets the stop flag again and cancels a pending callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class DelayAnimation : MonoBehaviour {

    public Animator animatorObject;
    public string stopPropertyName;
    public float delay;
    public bool keepActiveObject;

    private float currentDelay;
    private Action callback;
    private UIWidget[] sprites;

    void Awake() {
        animatorObject.SetBool(stopPropertyName, true);
        animatorObject.enabled = false;
        enabled = false;

        sprites = GetComponentsInChildren<UIWidget>();
        // The object stays active before Animate only when keepActiveObject is set.
        gameObject.SetActive(keepActiveObject);
    }

    public void Animate(Action callback = null) {
        currentDelay = delay;
        gameObject.SetActive(true);
        foreach (UIWidget sprite in sprites) {
            // The widgets stay hidden during the delay unless keepActiveObject is set.
            sprite.enabled = keepActiveObject;
        }
        enabled = true;
        this.callback = callback;
    }

    public void Skip() {
        enabled = false;
       	StopAllCoroutines();
       	animatorObject.SetBool(stopPropertyName, true);
        enabled = false;
    }

    void Update() {
        currentDelay -= Time.deltaTime;
        if (currentDelay > 0 || Time.timeScale == 0) {
            return;
        }

        foreach (UIWidget sprite in sprites) {
            sprite.enabled = true;
        }
        animatorObject.enabled = true;
        animatorObject.SetBool(stopPropertyName, false);
        enabled = false;

        StartCoroutine(Callback());
    }

    IEnumerator Callback() {
        yield return new WaitForEndOfFrame();
       
        yield return new WaitForSeconds(animatorObject.GetCurrentAnimatorStateInfo(0).length);
        if (callback != null) {
            callback();
        }
    }
}
