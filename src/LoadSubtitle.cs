/*
 * Loads two UI prefabs in a chain. On its first frame it requests the subtitle label and parents
 * it under parent with a reset local transform, then requests the video skip prefab and places it
 * one level higher before the component removes itself.
 */
using UnityEngine;

public class LoadSubtitle : MonoBehaviour
{
    public Transform parent;

    private void Update()
    {
        GeneralResourceLoad.Instance.LoadResource(UIManager.Instance.getResourcePath("SubtitleLabel"), OnLoaded, false);
        // Disabling the component stops Update, so the request is made once.
        enabled = false;
    }

    void OnLoaded(string path, Object obj)
    {
        Transform newGUI = (((GameObject)Instantiate(obj)).transform);
        newGUI.parent = parent;
        newGUI.localPosition = Vector3.zero;
        newGUI.localRotation = Quaternion.identity;
        newGUI.localScale = Vector3.one;

        GeneralResourceLoad.Instance.LoadResource(UIManager.Instance.getResourcePath("VideoSkip"), OnGotVideoSkip, false);
    }

    void OnGotVideoSkip(string path, Object obj)
    {
        Transform newGUI = (((GameObject)Instantiate(obj)).transform);
        newGUI.parent = parent.parent;
        newGUI.localPosition = Vector3.zero;
        newGUI.localRotation = Quaternion.identity;
        newGUI.localScale = Vector3.one;

        Destroy(this);
    }
}
