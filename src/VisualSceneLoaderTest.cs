using UnityEngine;

/// <summary>
/// Empty behaviour; adding it to a GameObject has no effect.
/// </summary>
public class VisualSceneLoaderTest : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
