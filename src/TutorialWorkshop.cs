using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class TutorialWorkshop : TutorialStep
{
    private IEnumerator Start()
    {
        UIWorkshop.LockInput = true;
        // The workshop is open outside a stage too (from the map): no game init to wait for, only the screen.
        while (tutorialScreen == null)
        {
            yield return new WaitForEndOfFrame();
        }
        tutorialScreen.CanSkip = false;
        tutorialScreen.SetWizardSpeech("tutorial_workshop01_mage", true, 1, () =>
                {
                    tutorialScreen.SetGloveSpeech("tutorial_workshop02_glove", true, 0, ()=>
                    {
                        tutorialScreen.SetWizardSpeech("tutorial_workshop03_mage", true, 1, () =>
                        {
                            tutorialScreen.SetWizardSpeech("tutorial_workshop04_mage", true, 3, CallFinishTutorialWithDelay);
                        });
                        // Runs after the workshop03 speech is set up, so the help interface shows
                        // only during workshop02.
                        tutorialScreen.HelpInterface.SetActive(false);
                    });
                    tutorialScreen.HelpInterface.SetActive(true);
                });
    }

    /// <summary>
    /// Restates the base unlocks but skips the HUD screen change, leaving the workshop screen open.
    /// </summary>
    protected override void FinishTutorial()
    {
        // Opened from the map there is no stage, so no wave.
        if (currentWave != null) currentWave.Pause = false;
        LockInteraction.LockAllPowerups = false;
        LockInteraction.LockAllSpells = false;
        LockInteraction.LockStick = false;
        TutorialManager.FinishedTutorial();
        UIWorkshop.LockInput = false;

    }
}
