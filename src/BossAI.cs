using UnityEngine;
using System;
using System.Collections.Generic;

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

    /// <summary>
    /// Appends a running total of the chances added so far, so that AttackIndex can roll against
    /// the last entry: chances 10, 20 and 30 give 10, 30 and 60.
    /// </summary>
    public static List<int> FillAttackListChance(List<int> p_attackListChance, int p_chance)
    {
        if (p_attackListChance.Count == 0)
        {
            p_attackListChance.Add(p_chance);
        }
        else
        {
            p_attackListChance.Add(p_attackListChance[p_attackListChance.Count - 1] + p_chance);
        }
        return p_attackListChance;
    }

    /// <summary>
    /// Picks a roll in [0, total) and returns the first slot whose running total is above the
    /// roll. With totals 10, 30 and 60, rolls 0-9 pick slot 0, 10-29 slot 1 and 30-59 slot 2.
    /// </summary>
    public static int AttackIndex(List<int> p_attackListChance)
    {
        int chanceSelectedIndex = UnityEngine.Random.Range(0, p_attackListChance[p_attackListChance.Count - 1]);
        int ii = 0;
        for (int i = ii; i < p_attackListChance.Count; i++)
        {
            if (p_attackListChance[i] > chanceSelectedIndex)
            {
                ii = i;
                break;
            }
        }
        return ii;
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
