/*
 * Throws an object with an impulse of force along forward pitched by 310 degrees about x, which
 * points 50 degrees upward. It grows the object's scale from growTimer to 1 over its first frames.
 * It destroys the object after detaching its children once it falls below y -10.
 */
using System;
using UnityEngine;

public class KrinkleThrowerController : MonoBehaviour
{
    public float force;
    public float growTimer;
    private bool castRay;
    private bool checkSize;
    private string layer = "Environment";
    private int layerFilter = -1;

    private void Awake()
    {
        if (layerFilter == -1)
        {
            layerFilter = 1 << LayerMask.NameToLayer(layer);
        }
    }

    private void OnEnable()
    {
        castRay = true;
        checkSize = true;
        var angle = 310f;
        GetComponent<Rigidbody>().AddForce((Quaternion.Euler(angle, 0.0f, 0.0f) * Vector3.forward) * force,ForceMode.Impulse);
    }

    private void Update()
    {
        if (castRay)
        {
            if (checkSize)
            { 
                // Example: starting at growTimer 0.2 at 60 frames per second, scale passes 1 after
                // about 48 frames and is then set to exactly one.
                if (growTimer <= 1.0f)
                {
                    growTimer += Time.deltaTime;
                    transform.localScale = new Vector3(growTimer,growTimer,growTimer);
                }
                else
                {
                    transform.localScale = Vector3.one;
                    checkSize = false;
                }
            }

            if (transform.position.y < -10f)
            {
                castRay = false;
                transform.DetachChildren();
                Destroy(gameObject);
            }  
        }
    }
}
