/*
 * Controls a launched krinkle or barrel while airborne. The motor stays off, and each frame a ray
 * from the collider center to just past its radius tests for the environment layer. On ground
 * contact, the motor and shadow come back. Any KrinkleAI under the parent runs LostTrack, which
 * disables this behaviour along with the rest of its list. Any BarrelAI resumes walking.
 */
using UnityEngine;

public class LaunchMoveController : MonoBehaviour
{
    public MovementMotor motor;
    public GameObject shadow;
    private string layer = "Environment";
    private KrinkleAI ai;
    private BarrelAI barrelAI;

    private static int layerFilter = -1;

    private void Awake()
    {
        ai = this.transform.parent.GetComponentInChildren<KrinkleAI>();
        barrelAI = this.transform.parent.GetComponentInChildren<BarrelAI>();
        if (shadow)
        {
            shadow.SetActive(false);
        }


        if (layerFilter == -1)
        {
            layerFilter = 1 << LayerMask.NameToLayer(layer);
        }
    }

    private void OnEnable()
    {
        motor.enabled = false;
    }

    private void Update()
    {
        if (
            !Physics.Raycast(motor.cachedTransform.position + motor.col.center, Vector3.down, motor.col.radius + 0.02f,
                layerFilter))
        {
            return;
        }

        motor.enabled = true;

        if (shadow)
        {
            shadow.SetActive(true);
        }

        if (ai)
        {
            ai.LostTrack();
        }

        if (barrelAI)
        {
            barrelAI.Walking();
        }
    }

    private void OnDisable()
    {
        motor.enabled = true;
    }
}
