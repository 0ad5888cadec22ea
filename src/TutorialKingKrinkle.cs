using UnityEngine;
using System.Collections;

public class TutorialKingKrinkle : TutorialStep
{
    private KingAI kingAI;

    private IEnumerator Start()
    {
        RaltazoInput.Instance.OnBossPresentation = false;
        foreach (Krinkle krinkle in FindObjectsOfType(typeof(Krinkle)))
        {
            krinkle.GetComponent<MovementMotor>().movementDirection = new Vector3(0, 0, 0);
        }

        // A KingAI must be in the scene; otherwise the cast yields null and the next line throws.
        kingAI = FindObjectOfType(typeof(KingAI)) as KingAI;
        kingAI.ForceBehavioursOff();
        kingAI.enabled = false;

        yield return StartCoroutine(waitTutorialScreenToLoad());
        currentWave.Pause = true;
        StopSquad();

        tutorialScreen.slotsSprites.SetActive(false);
        tutorialScreen.thunder.gameObject.SetActive(false);
        tutorialScreen.transform.localPosition = new Vector3(0, 0, -90);

        tutorialScreen.CanSkip = false;
        tutorialScreen.SetGloveSpeech("tutorial_kingkrinkle_01_glove", true, 0, () =>
        {
            tutorialScreen.SetWizardSpeech("tutorial_kingkrinkle_02_mage", true, 1, () =>
            {
                tutorialScreen.SetWizardSpeech("tutorial_kingkrinkle_03_mage", true, 3, () =>
                {
                    tutorialScreen.SetGloveSpeech("tutorial_kingkrinkle_04_glove", true, 2, CallFinishTutorialWithDelay);
                });
            });
        });
    }

    protected override void FinishTutorial()
    {

        // kingAI is the instance found in Start, so this relies on Start having run past that
        // lookup.
        currentWave.Pause = false;
        LockInteraction.LockAllPowerups = false;
        LockInteraction.LockAllSpells = false;
        LockInteraction.LockStick = false;
        LockInteraction.SetUnlock();
        TutorialManager.FinishedTutorial();
        ReenableSquad();

        // Resets each current krinkle to a unit +z direction, undoing the zero vector set in
        // Start.
        foreach (Krinkle krinkle in FindObjectsOfType(typeof(Krinkle)))
        {
            krinkle.GetComponent<MovementMotor>().movementDirection = new Vector3(0, 0, 1);
        }
        kingAI.enabled = true;
        kingAI.LostTrack();
        CameraAnimation.Instance.EnableCursorMovement();
    }

}
