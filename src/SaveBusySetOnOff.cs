/*
 * Mirrors the save system's busy state by showing or hiding this object.
 */
using UnityEngine;

public class SaveBusySetOnOff : MonoBehaviour {
    public static bool forceOff = false;

	void Awake()
    {
        SaveGameVita.OnSetBusy += SetBusy;
        // Subscribes before deactivating, so busy events can still reactivate the object.
        gameObject.SetActive(false);

	}
	
	void OnDestroy()
    {
        SaveGameVita.OnSetBusy -= SetBusy;
	}

    void SetBusy(bool v)
    {
        // forceOff only blocks showing; hiding still goes through.
        if (v && forceOff)
        {
            return;
        }
        gameObject.SetActive(v);
    }
}
