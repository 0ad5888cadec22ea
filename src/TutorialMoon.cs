using UnityEngine;
using System.Collections;

public class TutorialMoon : TutorialStep
{
    private IEnumerator Start()
    {
        yield return StartCoroutine(waitTutorialScreenToLoad());
        currentWave.Pause = true;

        StopSquad();


        tutorialScreen.CanSkip = false; 
        tutorialScreen.RefreshUISpellsContents(SkillManager.GetEnabledSpells());

        Moon.OnMoonMidSky += OnMoonMidSky;
        tutorialScreen.EnableUndeadKrinkle();

        StopSquad();
        StartCoroutine(scrollCamera(0.2f, 0.049f));

        // Step3 unsubscribes itself the first time a scroll event arrives with CurrentScroll below
        // 0.2.
        CameraControl.OnCameraScrolled += Step3;
    }

    protected override void FinishTutorial()
    {
        base.FinishTutorial();

        Moon.UnpauseMoon();
        ReenableSquad();

    }

    void OnMoonMidSky()
    {

        tutorialScreen.SetGloveSpeech("tutorial_moon01_glove", true, 0, Step1);
        // Removing the handler makes the mid-sky event start the chain only once.
        Moon.OnMoonMidSky -= OnMoonMidSky;
    }

    void Step1()
    {
        tutorialScreen.SetWizardSpeech("tutorial_moon02_mage", true, 3, Step2);
    }

    void Step2()
    {
        tutorialScreen.SetGloveSpeech("tutorial_moon03_glove", true, 0, Step4);
    }

    void Step3(Vector3 camPosition)
    {
        if (CameraControl.CurrentScroll < 0.2f)
        { 
            CameraControl.OnCameraScrolled -= Step3;
        }
    }

    void Step4()
    {
        tutorialScreen.SetWizardSpeech("tutorial_moon04_mage", true, 2, Step5);
    }

    void Step5()
    {
        tutorialScreen.SetWizardSpeech("tutorial_moon05_mage", true, 2, CallFinishTutorialWithDelay);
    }
}
