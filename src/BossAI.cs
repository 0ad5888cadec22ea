using UnityEngine;
using System;

/// <summary>
/// This class is a AI with extra behaviours, that matches the boss kind.
/// Read the documentation to know the logic of a boss battle
/// </summary>
public class BossAI : AI
{
    public float knockbackStrength = 10f;

    public BossKnockbackMoveController behaviourBossKnockback;
    public MonoBehaviour behaviourPresentation;

    protected int currentLifeRange;
    protected bool onPresentation;

    protected override void Awake()
    {
        base.Awake();
        behaviours.Add(behaviourPresentation);
        behaviours.Add(behaviourBossKnockback);
        GameCycle.OnGameFinished += OnGameFinished;
    }

    protected override void OnDestroy()
    {
        GameCycle.OnGameFinished -= OnGameFinished;
        base.OnDestroy();
    }

    /// <summary>The stage is won or lost: the boss stops (no more Update, its attack loop).</summary>
    void OnGameFinished()
    {
        enabled = false;
    }

    /// <summary>A dead boss stops too (no more Update, its attack loop).</summary>
    protected override void OnDeath(Damage damage)
    {
        base.OnDeath(damage);
        enabled = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The presentation runs every time the boss is enabled.
        behaviourPresentation.enabled = true;
    }

    public override void LostTrack()
    {
        if (health.Dead) return;
        behaviours.ForEach(b => { b.enabled = false; });
        // When it loses track, the boss attacks the castle if it is in the attack area, and walks
        // otherwise.
        behaviourOnCastleAttack.enabled = insideAttackArea;
        behaviourOnWalk.enabled = !insideAttackArea;
    }

    public virtual void FinishBossStun() { }
    public virtual void FinishBossKnockback() { }
    public virtual void DuringKnockBackAction() { }

    protected int ChooseProbabilityIndex(int[] attackChances)
    {
        int sum = 0;
        for (int i = 0; i < attackChances.Length; i++)
        {
            sum += attackChances[i];
        }

        // A roll is drawn in the range [0, sum). Each index wins with a share equal to its weight.
        // For example, with weights {1,3} a roll of 0 picks 0 and rolls of 1 to 3 pick 1.
        int index = UnityEngine.Random.Range(0, sum);
        int currIndex = 0;
        int currSum = attackChances[currIndex];
        // The loop stops at the last index, so a roll can never run past the array.
        while (currSum <= index && currIndex < attackChances.Length - 1)
        {
            currIndex += 1;
            currSum += attackChances[currIndex];
        }
        return currIndex;
    }

    public virtual void FinishedPresentation() { }

    protected override void OnKnockBack()
    {
    }

    protected void PlayPresentation()
    {
        behaviourPresentation.enabled = true;
    }
}
