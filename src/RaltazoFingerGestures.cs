/*
 * Relays each FingerGestures message that reaches this component to the static RaltazoGestures
 * method for the same gesture, with the finger index and screen position unchanged. Nothing is
 * stored here, so RaltazoGestures receives its calls in exactly the order and at exactly the time
 * the messages arrive.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Passes FingerGestures messages to RaltazoGestures. Velocity and hold time are dropped where the
/// target takes no such argument.
/// </summary>
public class RaltazoFingerGestures : MonoBehaviour
{
    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    void OnDown(int fingerIndex, Vector2 fingerPos)
    {
        RaltazoGestures.Down(fingerIndex, fingerPos);
    }

    void OnUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        RaltazoGestures.Up(fingerIndex, fingerPos);
    }

    void OnTap(int fingerIndex, Vector2 fingerPos)
    {
        RaltazoGestures.Tap(fingerIndex, fingerPos);
    }

    void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
    {
        RaltazoGestures.MoveBegin(fingerIndex, fingerPos);
    }

    void OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        RaltazoGestures.Move(fingerIndex, fingerPos);
    }

    /// <summary>
    /// The swipe direction passes through as the FingerGestures enum value.
    /// </summary>
    void OnSwipe(int fingerIndex, Vector2 fingerPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        RaltazoGestures.Swipe(fingerIndex, fingerPos, direction);
    }

    /// <summary>
    /// Stationary and stationary-end keep their elapsed time, unlike the hold time in OnUp.
    /// </summary>
    void OnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
        RaltazoGestures.Stationary(fingerIndex, fingerPos, elapsedTime);
    }

    void OnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
        RaltazoGestures.StationaryEnd(fingerIndex, fingerPos, elapsedTime);
    }
}
