using UnityEngine;
using System.Collections;

public class TutorialRepair : TutorialStep
{
    bool tutorialCanSkip = false;

    private IEnumerator Start()
    {
		tutorialCanSkip = (currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage) || lastTutorialShown == "repair";
		lastTutorialShown = "repair"; 				 
		
        yield return StartCoroutine(waitTutorialScreenToLoad());
        currentWave.Pause = true;

        tutorialScreen.CanSkip = tutorialCanSkip;
        StartCoroutine(scrollCamera(0.2f, 0.05f));
        StartCoroutine(stopSquadCoroutine());

        currentWave.ForceSpawnBarrel("CastleRepair", -9f);
        Vector3? barrelPos = GetBarrelCentroid();
        // The loop ends once a barrel exists with its centroid at z = 8 or more.
        while (barrelPos == null || barrelPos.Value.z < 8f)
        {
            yield return new WaitForEndOfFrame();
            barrelPos = GetBarrelCentroid();
        }
        StopBarrel();

        tutorialScreen.SetWizardSpeech("tutorial_repair_01_mage", true, 3, () =>
        {
            tutorialScreen.CanSkip = false;
            // Hooked inside the speech callback, so breaking the barrel during the first speech
            // does not advance the step; index 0 must be the forced barrel.
            currentWave.SpawnedBarrels[0].OnDeath += OnBarrelBreak;
            LockInteraction.LockAllSpells = false;
            tutorialScreen.RefreshUISpellsContents(SkillManager.GetEnabledSpells());

            tutorialScreen.SetRegularSpeech("tutorial_repair_02_break_barrel", false);
        });
    }

    void OnBarrelBreak(Damage d)
    {
        currentWave.SpawnedBarrels[0].OnDeath -= OnBarrelBreak;
        LockInteraction.LockAllSpells = true;
        tutorialScreen.SetRegularSpeech("tutorial_repair_03_select", false);
        SkillManager.OnPowerUpPicked += HandleOnPowerUpPicked;
    }

    void HandleOnPowerUpPicked(PowerUp pickedPowerUp)
    {
        SkillManager.OnPowerUpPicked -= HandleOnPowerUpPicked;
        LockInteraction.LockAllPowerups = false;
        // SetHelp receives FinishTutorial as its callback, which unpauses the wave and arms
        // OnHudOpened.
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
        // Invoked by method name, so renaming that SkillManager method breaks this silently.
        SkillManager.Instance.Invoke("PickCastleRepair", 0.2f);
    }
    
}
