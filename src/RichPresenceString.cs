/*
 * Provides completion callbacks that report through the debug log whether an asynchronous rich
 * presence update succeeded. There is an instance and a static variant with the same logging,
 * alongside instance and static entry points that take the presence string.
 */
using UnityEngine;
using UnityPlugin;

using UnityAOT;



public class RichPresenceString : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

    void OnPresenceDataSet(AsyncStatus status, ActionAsyncOp op)
    {
        if (!op.Success)
        {
            // On failure the operation's Result is formatted with the "X" specifier inside [0x...]
            // so the code reads as hexadecimal.
            Debug.Log("Failed to set presence string return code: [0x" + op.Result.ToString("X") + "]");
        }
        else
        {
            Debug.Log("Attempt to set presence string succeeded. Remember rendering this presence string can still fail if require statistics are not defined.");
        }
    }

    static void OnPresenceDataMenu(AsyncStatus status, ActionAsyncOp op)
    {
        if (!op.Success)
        {
            Debug.Log("Failed to set presence string return code: [0x" + op.Result.ToString("X") + "]");
        }
        else
        {
            // The success text matches OnPresenceDataSet, so the log does not show which callback
            // ran.
            Debug.Log("Attempt to set presence string succeeded. Remember rendering this presence string can still fail if require statistics are not defined.");
        }
    }

	public void CallRichPresence(string presenceString)
	{
		
	}

    public static void MenuRichPresence(string presenceString)
	{
		
	}
}
