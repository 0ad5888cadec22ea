/*
 * Base behaviour for tutorial steps run during a stage wave. OnEnable takes the current wave and
 * locks powerups, spells and the stick. Subclasses use the helpers here to wait for the screen,
 * wave time or a camera scroll, to freeze and restart spawned krinkles and barrels, and to find
 * where walkers stand. FinishTutorial undoes the locks, unpauses the wave, tells TutorialManager
 * and returns to a HUD screen; subclasses usually reach it through CallFinishTutorialWithDelay.
 */
using UnityEngine;
using System.Collections;

public class TutorialStep : MonoBehaviour
{
    public UITutorialScreen tutorialScreen;
    protected int currentStep;
    protected Wave currentWave;
    /// <summary>
    /// Static, so it is shared by all steps. A subclass compares it with its own name to allow
    /// skipping a tutorial that was just shown, then overwrites it.
    /// </summary>
    protected static string lastTutorialShown = string.Empty;

    /// <summary>
    /// Runs before a subclass's Start coroutine, so currentWave is already set when Start reads its
    /// ID.
    /// </summary>
    protected virtual void OnEnable()
    {
        currentStep = 0;
        currentWave = GameManager.LevelManager.CurrentWave;
        LockInteraction.LockAllPowerups = true;
        LockInteraction.LockAllSpells = true;
        LockInteraction.LockStick = true;
    }

    public virtual void SkipTutorial()
    {
        CallFinishTutorialWithDelay();
    }

    /// <summary>
    /// Zeroes the movement and pauses the attack controller of every spawned krinkle, halts barrels
    /// that still exist, and locks mana regen; ReenableSquad reverses each of these steps.
    /// </summary>
    protected virtual void StopSquad()
    {
        foreach (var krinkle in currentWave.SpawnedKrinkles)
        {
            krinkle.GetComponent<MovementMotor>().movementDirection = Vector3.zero;

            var foodAttack = krinkle.GetComponentInChildren<BasicAttackMoveController>();
            if (foodAttack != null)
            {
                foodAttack.paused = true;
            }
        }
        foreach (var barrel in currentWave.SpawnedBarrels)
        {
            // Destroyed barrels compare equal to null in Unity, so they are skipped.
            if (barrel != null)
            {
                barrel.GetComponent<MovementMotor>().movementDirection = Vector3.zero;
            }
        }
        LockInteraction.LockManaRegen = true;
    }

    protected virtual void ReenableSquad()
    {
        foreach (var krinkle in currentWave.SpawnedKrinkles)
        {
            // Dead krinkles stay still, but their attack controller is still unpaused below.
            // Living units walk along +z.
            if (!krinkle.GetComponent<Health>().dead)
            {
                krinkle.GetComponent<MovementMotor>().movementDirection = new Vector3(0, 0, 1);
            }
            var foodAttack = krinkle.GetComponentInChildren<BasicAttackMoveController>();
            if (foodAttack != null)
            {
                foodAttack.paused = false;
            }
        }
        foreach (var barrel in currentWave.SpawnedBarrels)
        {
            if (barrel != null && !barrel.GetComponent<Health>().dead)
            {
                barrel.GetComponent<MovementMotor>().movementDirection = new Vector3(0, 0, 1);
            }
        }
        LockInteraction.LockManaRegen = false;
    }

    /// <summary>
    /// Averages the positions of krinkles whose walk behaviour is enabled; for example, walkers at
    /// z -14 and -10 give z -12. Callers poll this method for a non-null result to wait until the
    /// squad is walking.
    /// </summary>
    protected virtual Vector3? GetSquadCentroid()
    {
        Vector3 total = Vector3.zero;
        int count = 0;
        foreach (var krinkle in currentWave.SpawnedKrinkles)
        {
            if (krinkle.GetComponent<Krinkle>().krinkleAI.behaviourOnWalk.enabled)
            {
                total += krinkle.GetComponent<MovementMotor>().cachedTransform.position;
                ++count;
            }
        }
        // The count guard avoids dividing by zero on an empty wave.
        if(count > 0)
        {
            total.x /= count;
            total.y /= count;
            total.z /= count;
        }
        else
        {
            return null;
        }
        return total;
    }

    protected virtual void FinishTutorial()
    {
        // Clears the wave pause that subclasses set and the locks set in OnEnable. The keyboard
        // setting chooses between the HUD_K and HUD screens.
        currentWave.Pause = false;
        LockInteraction.LockAllPowerups = false;
        LockInteraction.LockAllSpells = false;
        LockInteraction.LockStick = false;
        TutorialManager.FinishedTutorial();
        LoadingTurnOnOff.isFullscreenLoad = false;
        if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
        {
            UIManager.ChangeToScreen("HUD_K", false);
        }
        else
        {
            UIManager.ChangeToScreen("HUD", false);
        }
    }

    protected IEnumerator waitTutorialScreenToLoad()
    {
        // Waits first for game init, then for tutorialScreen to be assigned, checking each at the
        // end of every frame.
        while(!GameCycle.initGameCalled)
        {
            yield return new WaitForEndOfFrame();
        }
        while (tutorialScreen == null)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    protected IEnumerator waitWaveTime(float timeSec)
    {
        // Ends once the wave clock reaches timeSec; if it already has, it ends without waiting a
        // frame.
        while(currentWave.CurrentWaveTimeSec < timeSec)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    protected IEnumerator scrollCamera(float scrollerThreshold, float speed = .1f)
    {
        // A threshold below scroller forces scrolling with +speed and waits for scroller to fall
        // to it; otherwise -speed is used until scroller rises to it. For example, with scroller
        // 0.5 and threshold 0.1, ForceScroll(0.1) runs until scroller ≤ 0.1. An equal value skips
        // the wait and stops at once.
        if(scrollerThreshold < CameraControl.scroller)
        {
            CameraControl.ForceScroll(speed);
            while(CameraControl.scroller > scrollerThreshold)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            CameraControl.ForceScroll(-speed);
            while (CameraControl.scroller < scrollerThreshold)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        CameraControl.StopForcedScroll();
    }

    /// <summary>
    /// Unlike the squad centroid, every spawned barrel counts here; the result is null when there
    /// are none.
    /// </summary>
    protected virtual Vector3? GetBarrelCentroid()
    {
        Vector3 total = Vector3.zero;
        int count = 0;
        foreach (var barrel in currentWave.SpawnedBarrels)
        {
            total += barrel.GetComponent<MovementMotor>().cachedTransform.position;
            ++count;
        }
        if (count > 0)
        {
            total.x /= count;
            total.y /= count;
            total.z /= count;
        }
        else
        {
            return null;
        }
        return total;
    }

    protected virtual void StopBarrel()
    {
        SoundFXManager.StopContinuous("Barrel_Bounce");
        foreach (Health barrel in currentWave.SpawnedBarrels)
        {
            barrel.GetComponent<MovementMotor>().movementDirection = Vector3.zero;
        }
    }

    protected IEnumerator stopSquadCoroutine()
    {
        // Reapplies the squad freeze every half second until the coroutine is stopped, for example
        // by StopAllCoroutines in a subclass's FinishTutorial.
        while (true)
        {
            foreach (var krinkle in currentWave.SpawnedKrinkles)
            {
                krinkle.GetComponent<MovementMotor>().movementDirection = Vector3.zero;

                var foodAttack = krinkle.GetComponentInChildren<BasicAttackMoveController>();
                if (foodAttack != null)
                {
                    foodAttack.paused = true;
                }
            }
            yield return new WaitForSeconds(.5f);
        }
    }

    protected void CallFinishTutorialWithDelay()
    {
        tutorialScreen.DisableAllSpeeches();
        // Speeches are hidden at once and FinishTutorial runs 0.25 s later. Invoke finds the
        // method by name, so renaming FinishTutorial breaks this call.
        Invoke("FinishTutorial", 0.25f);
    }
}
