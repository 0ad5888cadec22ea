/*
 * Each frame picks the nearest target lying ahead along world forward and steers toward it on the
 * ground plane. With none ahead it walks forward and calls LostTrack on the parent KrinkleAI.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasicElementalNearestTargetMoveToController : MonoBehaviour {
    //Targets that this krinkle will try to reach
    public List<Transform> targets = new List<Transform>();
    public MovementMotor motor;

    KrinkleAI ai;

    bool WalkToFIre;

    void Awake(){
        ai = transform.parent.GetComponent<KrinkleAI>();
    }

    void OnEnable()
    {
        ai.Walking();
    }

    void OnDisable(){
        // The motor is pointed forward again only after a target was being chased, so disabling
        // does not leave it heading for a stale target.
        if (WalkToFIre)
        {
            motor.movementDirection = Vector3.forward;
            WalkToFIre = false;
        }
    }

  void Update()
    {
        float minDist = 99999;
        Transform closestTarget = null;
        foreach (Transform target in targets)
        {
            Vector3 direction = target.position - motor.cachedTransform.position;
            direction.y = 0;
            float dot = Vector3.Dot(direction, Vector3.forward);
            // The dot with forward is the horizontal z offset, so targets level with or behind the
            // krinkle are skipped; minDist starting at 99999 also ignores anything farther away.
            if (dot <= 0) continue;
            float dist = Vector3.Distance(target.position, motor.cachedTransform.position);
            if (dist < minDist)
            {
                minDist = dist;
                closestTarget = target;
                WalkToFIre = true;
            }
        }

        if (closestTarget != null)
        {
            Vector3 moveVector = closestTarget.position - motor.cachedTransform.position;
            moveVector.y = 0;
            moveVector.Normalize();
            motor.movementDirection = moveVector;
        }
        else
        {
            // With no target ahead it falls back to walking forward and gives up control.
            motor.movementDirection = Vector3.forward;
            ai.LostTrack();
            WalkToFIre = false;
        }
    }
}
