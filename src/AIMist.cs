/*
 * Enabling the component switches on the mist controller. After duration seconds, it makes the
 * undead AI lose track unless its health reports dead.
 */
using UnityEngine;

public class AIMist : MonoBehaviour
{
    public MistController mistController;
    public UndeadAI ai;
    public float duration;

    private void OnEnable()
    {
        mistController.enabled = true;
        Invoke("OnDisableMist", duration);
    }

    private void OnDisableMist()
    {
        if (!ai.health.dead)
        {
            ai.LostTrack();
        }
    }

    public void DisableMist()
    {
        mistController.DisableMist();
    }
}
