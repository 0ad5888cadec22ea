/*
 * Spawns a Rage barrel, halts it, and teaches breaking it and picking a power-up, then has
 * SkillManager run PickInfiniteMana once the HUD opens. Start waits for the barrel and sets up the
 * break listener. OnBarrelBreak and HandleOnPowerUpPicked each unhook their own event and hook the
 * next; FinishTutorial hooks OnHudOpened, which unhooks itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialInfiniteMana : TutorialStep
{
    bool tutorialCanSkip = false;

    private IEnumerator Start()
    {
		tutorialCanSkip = (currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage) || lastTutorialShown == "InfinityMana";
		lastTutorialShown = "InfinityMana"; 
		
        yield return StartCoroutine(waitTutorialScreenToLoad());
        currentWave.Pause = true;

        tutorialScreen.CanSkip = tutorialCanSkip;
        StartCoroutine(scrollCamera(0f, 0.05f));
        StartCoroutine(stopSquadCoroutine());

        currentWave.ForceSpawnBarrel("Rage", -37f);
        Vector3? barrelPos = GetBarrelCentroid();
        // Unlike the squad loops, a null result keeps waiting, since the barrel may not exist yet;
        // the loop ends once a barrel exists at z = -19 or beyond.
        while (barrelPos == null || barrelPos.Value.z < -19f)
        {
            yield return new WaitForEndOfFrame();
            barrelPos = GetBarrelCentroid();
        }
        StopBarrel();

        tutorialScreen.SetWizardSpeech("tutorial_infinitemana_01_mage", true, 3, () =>
        {
            tutorialScreen.CanSkip = false;
            // Assumes the forced barrel is the first entry in SpawnedBarrels.
            currentWave.SpawnedBarrels[0].OnDeath += OnBarrelBreak;
            LockInteraction.LockAllSpells = false;
            tutorialScreen.RefreshUISpellsContents(SkillManager.GetEnabledSpells());

            tutorialScreen.SetRegularSpeech("tutorial_infinitemana_02_break_barrel", false);
        });
    }

    void OnBarrelBreak(Damage d)
    {
        currentWave.SpawnedBarrels[0].OnDeath -= OnBarrelBreak;
        LockInteraction.LockAllSpells = true;
        tutorialScreen.SetRegularSpeech("tutorial_infinitemana_03_select", false);
        SkillManager.OnPowerUpPicked += HandleOnPowerUpPicked;
    }

    void HandleOnPowerUpPicked(PowerUp pickedPowerUp)
    {
        SkillManager.OnPowerUpPicked -= HandleOnPowerUpPicked;
        LockInteraction.LockAllPowerups = false;
        tutorialScreen.SetHelp(FinishTutorial);
    }

    protected override void FinishTutorial()
    {
        UIHudNew.OnHudOpened += OnHudOpened;
        StopAllCoroutines();
        CameraControl.StopForcedScroll();
        base.FinishTutorial();
        currentWave.Pause = false;
        StopAllCoroutines();
        ReenableSquad();
    }

    static void OnHudOpened()
    {
        UIHudNew.OnHudOpened -= OnHudOpened;
        // Static and self-removing, so it acts on the next HUD opening only; the SkillManager
        // method is found by name after 0.2 s.
        SkillManager.Instance.Invoke("PickInfiniteMana", 0.2f);
    }
    
}
