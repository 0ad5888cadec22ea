/*
 * Spawns a ChargingThunder barrel, stops it, and walks the player through breaking it and choosing
 * a power-up; after the step ends, SkillManager runs PickChargingThunder on the next HUD opening.
 * Each handler removes itself before hooking the next event, so every stage fires once: speech
 * callback, barrel death, power-up pick, help callback, HUD open.
 */
using UnityEngine;
using System.Collections;

public class TutorialInstantThunder : TutorialStep
{
    bool tutorialCanSkip = false;

    private IEnumerator Start()
    {
		tutorialCanSkip = (currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage) || lastTutorialShown == "InstantThunder";
		lastTutorialShown = "InstantThunder"; 
	
        yield return StartCoroutine(waitTutorialScreenToLoad());
        currentWave.Pause = true;

        tutorialScreen.CanSkip = tutorialCanSkip;
        StartCoroutine(scrollCamera(0f, 0.05f));
        StartCoroutine(stopSquadCoroutine());

        currentWave.ForceSpawnBarrel("ChargingThunder", -30f);
        Vector3? barrelPos = GetBarrelCentroid();
        // The loop exits only once a barrel exists and its centroid is at z = -12 or beyond.
        while (barrelPos == null || barrelPos.Value.z < -12f)
        {
            yield return new WaitForEndOfFrame();
            barrelPos = GetBarrelCentroid();
        }
        StopBarrel();

        tutorialScreen.SetWizardSpeech("tutorial_instantthunder_01_mage", true, 3, () =>
        {
            // Skipping is turned off once the interactive part begins.
            tutorialScreen.CanSkip = false;
            currentWave.SpawnedBarrels[0].OnDeath += OnBarrelBreak;
            LockInteraction.LockAllSpells = false;
            tutorialScreen.RefreshUISpellsContents(SkillManager.GetEnabledSpells());

            tutorialScreen.SetRegularSpeech("tutorial_instantthunder_02_break_barrel", false);
        });
    }

    void OnBarrelBreak(Damage d)
    {
        currentWave.SpawnedBarrels[0].OnDeath -= OnBarrelBreak;
        // Spells are locked again so that only the power-up choice remains open.
        LockInteraction.LockAllSpells = true;
        tutorialScreen.SetRegularSpeech("tutorial_instantthunder_03_select", false);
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
        // Invoked by method name on SkillManager after 0.2 s.
        SkillManager.Instance.Invoke("PickChargingThunder", 0.2f);
    }

}
