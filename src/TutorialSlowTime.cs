using UnityEngine;
using System.Collections;

public class TutorialSlowTime : TutorialStep
{
    bool tutorialCanSkip = false;

    private IEnumerator Start()
    {
		// Skip is granted if the saved stage is at least this wave's ID, or this tutorial was the
		// last one shown.
		tutorialCanSkip = (currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage) || lastTutorialShown == "slowtime";
		lastTutorialShown = "slowtime"; 				 
        yield return StartCoroutine(waitTutorialScreenToLoad());
        currentWave.Pause = true;

        tutorialScreen.CanSkip = tutorialCanSkip;
        StartCoroutine(scrollCamera(0f, 0.05f));
        StartCoroutine(stopSquadCoroutine());

        currentWave.ForceSpawnBarrel("TimeStop", -37f);
        Vector3? barrelPos = GetBarrelCentroid();
        while (barrelPos == null || barrelPos.Value.z < -19f)
        {
            yield return new WaitForEndOfFrame();
            barrelPos = GetBarrelCentroid();
        }
        StopBarrel();

        tutorialScreen.SetWizardSpeech("tutorial_slowtime_01_mage", true, 3, () =>
        {
            tutorialScreen.CanSkip = false;
            // SpawnedBarrels[0] is taken to be the barrel forced above.
            currentWave.SpawnedBarrels[0].OnDeath += OnBarrelBreak;
            LockInteraction.LockAllSpells = false;
            tutorialScreen.RefreshUISpellsContents(SkillManager.GetEnabledSpells());

            tutorialScreen.SetRegularSpeech("tutorial_slowtime_02_break_barrel", false);
        });
    }

    void OnBarrelBreak(Damage d)
    {
        currentWave.SpawnedBarrels[0].OnDeath -= OnBarrelBreak;
        LockInteraction.LockAllSpells = true;
        tutorialScreen.SetRegularSpeech("tutorial_slowtime_03_select", false);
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
        // OnHudOpened is hooked before the base cleanup, so PickTimeStop waits for the next HUD
        // opening rather than running at once.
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
        // Runs after a 0.2 s delay, looked up by method name.
        SkillManager.Instance.Invoke("PickTimeStop", 0.2f);
    }

}
