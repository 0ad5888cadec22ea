/*
 * Drives the undead boss's body Animation, plus a separate neck Animation and mesh, from UndeadAI
 * events on top of BossAnimation. Awake sets wrap modes and subscribes handlers that OnDestroy
 * removes. Acid attacks pick a center, left or right clip by index, and the side attacks also show
 * the neck mesh and play a neck clip. AcidAttackFinished, OnAttackFinished and
 * CheckRegenFinalBehavior hand control back to the AI through LostTrack or BossKnockback.
 * Knockback is a timed begin, loop and end sequence driven by string-named Invoke calls, and a
 * cooldown timer plus a list of busy clips gate hit reactions.
 */
using UnityEngine;

public class UndeadAnimation : BossAnimation
{
    #region Public Properties
    public UndeadAI ai;

    //Animations
    public AnimationClip atk1_center;
    public AnimationClip atk1_left;
    public AnimationClip atk1_right;
    public AnimationClip fart;
    public AnimationClip hold;
    public AnimationClip hit;
    public AnimationClip swallow;
    public AnimationClip knockbackLoop;
    public AnimationClip knockbackEnd;

    //Mouth Mesh
    public Animation neckAnimation;
    public SkinnedMeshRenderer neckMesh;

    public GameObject crystalObject;

    public float hitTimeGap = 2f;
    #endregion

    #region Fields
    /// <summary>
    /// Seconds since the last accepted hit. It starts at 0, so hit reactions are blocked for the
    /// first hitTimeGap seconds.
    /// </summary>
    private float lastHitTime;
    /// <summary>
    /// Set by the AI's OnDoubleAttack event and consumed by AcidAttackFinished to skip one finish.
    /// </summary>
    private bool onDoubleAttack = false;
    #endregion

    //--------------------------------------------------------------
    //	First Initializations
    //--------------------------------------------------------------
    #region Delegate Subscriptions
    protected override void Awake()
    {
        base.Awake();

        // INIT ANIMTION's WRAP MODE
        animationComponent[atk1_center.name].wrapMode = WrapMode.Once;
        animationComponent[atk1_left.name].wrapMode = WrapMode.Once;
        animationComponent[atk1_right.name].wrapMode = WrapMode.Once;
        animationComponent[fart.name].wrapMode = WrapMode.Once;
        animationComponent[hold.name].wrapMode = WrapMode.Once;
        animationComponent[hit.name].wrapMode = WrapMode.Once;
        animationComponent[swallow.name].wrapMode = WrapMode.Once;

        // knockbackLoop is ClampForever so it holds until OnKnokbackEnd cross-fades to the end
        // clip.
        animationComponent[knockbackLoop.name].wrapMode = WrapMode.ClampForever;
        animationComponent[knockbackEnd.name].wrapMode = WrapMode.Once;

        ai.OnWalk += OnWalk;
        ai.OnRegen += OnRegen;
        ai.OnCastMist += OnCastMist;
        ai.OnAcidAttack += OnAcidAttack;
        ai.OnDamageTaken += OnDamageTaken;
        ai.OnDoubleAttack += OnDoubleAttack;
        ai.OnKnockbackBegin += OnKnockbackBegin;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        ai.OnWalk -= OnWalk;
        ai.OnRegen -= OnRegen;
        ai.OnCastMist -= OnCastMist;
        ai.OnAcidAttack -= OnAcidAttack;
        ai.OnDamageTaken -= OnDamageTaken;
        ai.OnDoubleAttack -= OnDoubleAttack;
        ai.OnKnockbackBegin -= OnKnockbackBegin;
    }
    #endregion

    //--------------------------------------------------------------
    //	Unity Functions
    //--------------------------------------------------------------
    #region Core Events
    protected override void Update()
    {
        base.Update();

        lastHitTime += Time.deltaTime;
    }
    #endregion

    //--------------------------------------------------------------
    //	Game Events Functions
    //--------------------------------------------------------------
    #region Game Events Functions
    public override void OnDeath(Damage damage)
    {
        base.OnDeath(damage);

        ai.DisableFXOnDeath();
        // Cancels pending knockback steps or StopTranslation so they do not run after death.
        CancelInvoke();

        neckMesh.enabled = false;

        ai.behaviourMist.mistController.KillAllMinions();
    }
    #endregion

    #region Callbacks
    private void OnCastMist()
    {
        animationComponent.CrossFade(fart.name);
        ai.MistEnable = true;
    }

    void InstantiateBurp()
    {
        GameObject burp = GetParticle("UndeadBoss_Burp");
        // The burp spawns 1 unit along world z from the head target.
        Vector3 pos = headTarget.position + new Vector3(0f, 0f, 1f);

        Instantiate(burp, pos, burp.transform.localRotation);
        ai.DuringKnockBackAction();

        // After 0.3 s, StopTranslation ends the knockback movement. Any CancelInvoke before then,
        // such as a new knockback or an accepted hit, skips that call.
        Invoke("StopTranslation", 0.3f);
    }

    void StopTranslation()
    {
        bossKnockbackMoveController.EndKockback();
    }

    private void OnDoubleAttack(bool p_onDoubleAttack)
    {
        onDoubleAttack = p_onDoubleAttack;
    }

    /// <summary>
    /// Index 0 plays only the center clip, while 1 and 2 run the side attacks. Any other index just
    /// logs and leaves the current animation running.
    /// </summary>
    private void OnAcidAttack(int index)
    {
        switch (index)
        {
            case 0:
                animationComponent.CrossFade(atk1_center.name);
                break;
            case 1:
                LeftAcidAttack();
                break;
            case 2:
                RightAcidAttack();
                break;
            default:
                Debug.Log("Acid Spit index error!");
                break;
        }
    }

    void OnKnockbackBegin(float duration)
    {
        // The loop starts 0.2 s before the knockBack clip ends. With a 1.2 s clip and a duration
        // of 3, the loop begins at 1.0 s and the end step at 4.0 s.
        float kbBeginLength = animationComponent[knockBack.name].length - 0.2f;
        float kbEndMoment = kbBeginLength + duration;

        CancelInvoke();

        animationComponent.CrossFade(knockBack.name);
        Invoke("OnKnockbackLoop", kbBeginLength);

        Invoke("OnKnokbackEnd", kbEndMoment);
    }

    void OnKnockbackLoop()
    {
        InstatiateStunParticle();
        animationComponent.CrossFade(knockbackLoop.name);
    }

    void OnKnokbackEnd()
    {
        //Remove stun particles
        Destroy(stun.gameObject);
        animationComponent.CrossFade(knockbackEnd.name);

        // Passes the end clip's length, so the AI receives how long the rise animation runs.
        float animationTime = animationComponent[knockbackEnd.name].length;
        ai.RiseFromKnockBack(animationTime);
    }

    private void EnableSwallow()
    {
        UndeadSwallowController.Instance.EnableSwallowCollider();
    }

    private void DisableSwallow()
    {
        UndeadSwallowController.Instance.DisableSwallowCollider();
    }

    private void InstantiateAcidSpit()
    {
        ai.behaviourAcidSpit.GetComponent<UndeadSpitController>().OnSpitAttack();
    }

    /// <summary>
    /// The left body clip is paired with the neck clip named atack_right, and the right body clip
    /// with atack_left. The neck mesh is shown for side attacks only.
    /// </summary>
    private void LeftAcidAttack()
    {
        neckMesh.enabled = true;
        animationComponent.CrossFade(atk1_left.name);
        neckAnimation.CrossFade("atack_right");
    }

    private void RightAcidAttack()
    {
        neckMesh.enabled = true;
        animationComponent.CrossFade(atk1_right.name);
        neckAnimation.CrossFade("atack_left");
    }

    private void OnRegen()
    {
        animationComponent.CrossFade(swallow.name);
    }

    private void OnAttackFinished()
    {
        // Stop followed by Rewind leaves the neck animation at its start, so the next side attack
        // plays its neck clip from the beginning.
        neckAnimation.Stop();
        neckAnimation.Rewind();
        ai.LostTrack();
    }

    private void AcidAttackFinished()
    {
        // With a double attack, the first finish only clears the flag and keeps the neck mesh
        // visible; the second finish hides it and calls OnAttackFinished.
        if (!onDoubleAttack)
        {
            neckMesh.enabled = false;
            OnAttackFinished();
        }
        else
        {
            onDoubleAttack = false;
        }
    }

    private void CheckRegenFinalBehavior()
    {
        // After swallowing, a knocked-back boss continues into the AI's knockback instead of
        // ending the attack.
        if (!ai.IsKnockedback)
        {
            OnAttackFinished();
        }
        else
        {
            ai.BossKnockback();
        }
    }

    private void OnDamageTaken(Damage dmg)
    {
        if (!CanPlayHit())
            return;

        CancelInvoke();

        // Air damage plays hold instead of hit. Both are Once, so the queued walk follows when
        // either ends.
        if (dmg.type == Element.Air)
            animationComponent.CrossFade(hold.name);
        else
            animationComponent.CrossFade(hit.name);

        animationComponent.CrossFadeQueued(walk.name);

        lastHitTime = 0;
    }

    #endregion

    /// <summary>
    /// Returns false during the cooldown or while an acid attack, fart, hold or swallow clip plays.
    /// </summary>
    protected bool CanPlayHit()
    {
        if (lastHitTime < hitTimeGap)
            return false;

        if (animationComponent.IsPlaying(atk1_center.name) ||
            animationComponent.IsPlaying(atk1_left.name) ||
            animationComponent.IsPlaying(atk1_right.name) ||
            animationComponent.IsPlaying(fart.name) ||
            animationComponent.IsPlaying(hold.name) ||
            animationComponent.IsPlaying(swallow.name))
        {
            return false;
        }

        return true;
    }

    //--------------------------------------------------------------
    //	Animation Events
    //--------------------------------------------------------------
    #region Animation Events
    protected virtual void DeathAnimationFinished()
    {
        // Spawns the crystal at the head target, parents it to this transform's grandparent, then
        // calls ai.Destroy.
        GameObject crystal = Spawner.Spawn(crystalObject, headTarget.position, Quaternion.identity);
        crystal.transform.parent = transform.parent.parent;
        ai.Destroy();
    }
    #endregion
}
