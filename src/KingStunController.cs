/*
 * Plays the unbalance sound when enabled, then ends the king's knockback once the current
 * parameters' spell stun duration has elapsed.
 */
using UnityEngine;

public class KingStunController : MonoBehaviour
{
    private KingAI ai;

    private void Awake()
    {
        ai = this.transform.parent.GetComponent<KingAI>();
    }

    private void OnEnable()
    {
        SoundFXManager.Play("King_Unbalance");
        Invoke("StunTimeUp", ai.CurrentParameters.spellStunDuration);
    }

    private void StunTimeUp()
    {
        ai.FinishBossKnockback();
    }
}
