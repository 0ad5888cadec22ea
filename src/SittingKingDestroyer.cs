using UnityEngine;

/// <summary>
/// Detaches from its parent on enable and destroys itself when the game is unloaded, so it never
/// outlives the game.
/// </summary>
public class SittingKingDestroyer : MonoBehaviour
{

    private void OnEnable () {
        // Unparenting means destroying the former parent no longer takes this object with it.
        this.transform.parent = null;
        GameCycle.OnGameUnloaded -= OnGameOver; // Once, however often it is enabled.
        GameCycle.OnGameUnloaded += OnGameOver; // For a graceful end.
    }

    private void OnDestroy () {
        Debug.Log("");
        // Unsubscribing here keeps the static event from calling into a destroyed object.
        GameCycle.OnGameUnloaded -= OnGameOver;
    }

    private void OnGameOver () {
        Destroy(this.gameObject);
    }

}
