/*
 * Serializable pair of width and height values, set by its constructor.
 */
using UnityEngine;


[System.Serializable]
public class Size {
    public float width;
    public float height;
    
    public Size(float width, float height) {
        this.width = width;
        this.height = height;
    }
}
