/*
 * Runs a timed shield around a boss. Enabling makes the boss's health invincible at once and turns
 * on an anti-magic area with all its child colliders. It shows the shield effect and trigger
 * sphere 1.3 seconds later and calls the robot AI's LostTrack after 2 seconds. Any Health entering
 * the trigger sphere turns invincible and loses that on leaving. Update ends the shield once more
 * than activeTime seconds have passed since initTime, then disables the component so OnDisable
 * plays the break sound.
 */
using UnityEngine;

public class ForceField : MonoBehaviour
{
    public Krinkle krinkle;
    public Health health;
    public GameObject ShieldFX;
    public GameObject ShieldBreakFX;
    public AntiMagicArea Antimagic;
    public RobotAI BossAI;
    public SoundPlayOnEvent SoundPlayOnEvent;
    private float activeTime;
    private float initTime;
    private bool shieldOn;
    private SphereCollider sphereCollider;

    // Use this for initialization
    private void Awake()
    {
        // The cast requires the collider found here to be a SphereCollider; any other collider
        // type throws InvalidCastException.
        sphereCollider = (SphereCollider)GetComponent<Collider>();
    }

    private void Update()
    {
        // Example: with activeTime 5 and initTime 10, the shield ends on the first frame after
        // time 15.
        if (shieldOn && Time.time - initTime > this.activeTime)
        {
            health.Invincible = false;
            ShieldFXOff();
            shieldOn = false;
            Antimagic.enabled = false;

            foreach (Collider m in Antimagic.GetComponentsInChildren<Collider>())
            {
                m.enabled = false;
            }

            enabled = false;
        }
    }

    private void OnEnable()
    {
        health.invincible = true;

        Invoke("LostTrack", 2.0f);
        SoundFXManager.Play("Mecha_Attack");
        // Invincibility starts immediately, while the visuals and trigger sphere wait for this
        // delayed call.
        Invoke("ShieldFXOn", 1.3f);
        shieldOn = true;
        initTime = Time.time;
        Antimagic.enabled = true;

        foreach (Collider m in Antimagic.GetComponentsInChildren<Collider>())
        {
            m.enabled = true;
        }
    }

    private void OnDisable()
    {
        SoundFXManager.Play("Mecha_Shield_Break");
        SoundFXManager.StopContinuous("Mecha_Shield_On");
    }

    private void LostTrack()
    {
        BossAI.LostTrack();
    }

    public void Configure(float duration)
    {
        activeTime = duration;
        ShieldFX.SetActive(false);
        ShieldBreakFX.SetActive(false);
        shieldOn = false;
        initTime = Time.time;
    }

    public void DisableShield()
    {
        activeTime = 0.0f;
        health.invincible = false;
        // Cancelling the pending ShieldFXOn and LostTrack calls means a shield stopped within 1.3
        // seconds never shows its effect. The zero duration lets the next Update end the shield.
        CancelInvoke();
    }

    private void OnTriggerEnter(Collider target)
    {
        Health health = target.transform.GetComponent<Health>();

        if (health)
        {
            health.Invincible = true;
        }
    }

    private void OnTriggerExit(Collider target)
    {
        Health health = target.transform.GetComponent<Health>();

        if (health)
        {
            health.Invincible = false;
        }
    }

    #region Shield FX

    private void setupShieldFXSizeAccordingSphereSize()
    {
        print("FieldSize: " + sphereCollider.radius * 2);

        ParticleSystem[] psArray = ShieldFX.GetComponentsInChildren<ParticleSystem>();
        bool FieldMajorThanMinimum = ((sphereCollider.radius * 2) > 4.0f);

        foreach (ParticleSystem ps in psArray)
        {
            if (FieldMajorThanMinimum)
            {
                ps.transform.localPosition = Vector3.zero;
            }
            else
            {
                ps.transform.localPosition = new Vector3(9999, 9999, 9999);
            }
        }
    }

    private void ShieldFXOff()
    {
        ShieldFX.SetActive(false);
        // Deactivating before activating makes the break effect's components run their enable
        // handling again even if it was already active.
        ShieldBreakFX.SetActive(false);
        ShieldBreakFX.SetActive(true);
        sphereCollider.enabled = false;
        SoundFXManager.StopContinuous("Mecha_Shield_On");
    }

    private void ShieldFXOn()
    {
        sphereCollider.enabled = true;
        ShieldFX.SetActive(true);
        SoundFXManager.PlayContinuous("Mecha_Shield_On");
    }

    #endregion
}
