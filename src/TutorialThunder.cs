/*
 * Scripted thunder tutorial. Start waits for the screen and the squad, lets the squad walk to a
 * set depth, freezes it, and plays a chain of speeches whose last callback arms the thunder button
 * and subscribes to spell casts. The button calls Thunder, which casts once. OnSpellCast then
 * damages every spawned krinkle, and 1.5 s later AfterWait plays a closing speech that leads to
 * FinishTutorial.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class TutorialThunder : TutorialStep
{
    private bool tutorialCanSkip;
    bool canUseThunder = false;
    
    private IEnumerator Start()
    {
        // Skipping is allowed when the wave's ID is at or below the saved current stage, or when
        // thunder was the last tutorial shown.
        tutorialCanSkip = currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage || lastTutorialShown == "thunder";
        lastTutorialShown = "thunder";

        yield return StartCoroutine(waitTutorialScreenToLoad());
        tutorialScreen.CanSkip = tutorialCanSkip;

        // Not awaited, so the camera scroll runs alongside the waits below.
        StartCoroutine(scrollCamera(.1f, .05f));

        while (GetSquadCentroid() == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // After a walker appears, this waits half a second and then until 2.5 s of wave time have
        // passed. The wave is paused here and unpaused in base FinishTutorial.
        yield return new WaitForSeconds(.5f);
        yield return StartCoroutine(waitWaveTime(2.5f));
        currentWave.Pause = true;
        var squadPos = GetSquadCentroid();
        // Lets the squad walk on until its centroid reaches z -12, then freezes it. The centroid
        // is read again each frame; it turns null if walkers stop, and then the wait ends.
        while (squadPos != null && squadPos.Value.z < -12)
        {
            yield return new WaitForEndOfFrame();
            squadPos = GetSquadCentroid();
        }
        StopSquad();
        tutorialScreen.SetWizardSpeech("tutorial_thunder01_mage", true, 1, () =>
        {
            //put buttons visible
            tutorialScreen.thunder.gameObject.SetActive(true);
            // UIButtonMessage sends the "Thunder" message to this object, which reaches the
            // private Thunder method below.
            tutorialScreen.thunder.GetComponent<UIButtonMessage>().target = gameObject;
            tutorialScreen.thunder.GetComponent<UIButtonMessage>().functionName = "Thunder";
            // The cooldown stays disabled while the speeches run; it is enabled again, with a 2 s
            // charge, once casting is allowed.
            SkillManager.Thunder.getCooldown().Degenerate(2f);
            SkillManager.Thunder.getCooldown().enabled = false;

            tutorialScreen.SetGloveSpeech("tutorial_thunder02_glove", true, 0, () =>
            {
                tutorialScreen.SetWizardSpeech("tutorial_thunder03_mage", true, 0, () =>
                {
                    tutorialScreen.SetGloveSpeech("tutorial_thunder04_glove", true, 3, () =>
                    {
                        tutorialScreen.SetWizardSpeech("tutorial_thunder05_mage", true, 3, () =>
                        {
                            //says to hit power up button, then it closes and ready to hit it
                            tutorialScreen.SetRegularSpeech("tutorial_thunder_use", false, null);
                            LockInteraction.LockThunder = false;
                            canUseThunder = true;
                            SkillManager.Thunder.getCooldown().enabled = true;
                            SkillManager.Thunder.Charge(2f);
                            
                            // Unsubscribed in OnSpellCast, or in OnDestroy if the tutorial ends
                            // (a skip, the stage left) before a cast.
                            SkillManager.OnSpellCast += OnSpellCast;
                        });
                    });
                });
            });
        });
    }

    void OnDestroy()
    {
        SkillManager.OnSpellCast -= OnSpellCast;
    }

    private void OnSpellCast(Spell spell)
    {
        if (spell.spellType == Element.Thunder)
        {
            SkillManager.OnSpellCast -= OnSpellCast;
            tutorialScreen.DisableAllSpeeches();
            Invoke("AfterWait", 1.5f); 
            foreach (var krinkleGO in currentWave.SpawnedKrinkles)
            {
                // Every spawned krinkle takes the spell's Damage, wherever the spell was cast.
                krinkleGO.GetComponent<Health>().TakeDamage((spell as Thunder).Damage, true);
            }
        }
    }

    private void Thunder()
    {
        // canUseThunder is set only after the last speech and is cleared here, so the button casts
        // at most once.
        if (canUseThunder)
        {
            canUseThunder = false;

            //put buttons invisible
            tutorialScreen.thunder.gameObject.SetActive(false);
            tutorialScreen.thunder.GetComponent<UIButtonMessage>().target = null;
            SkillManager.Thunder.Cast(Vector3.zero);
            tutorialScreen.DisableAllSpeeches();
        }
    }

    private void AfterWait()
    {
        tutorialScreen.SetGloveSpeech("tutorial_thunder06_glove", true, 3, CallFinishTutorialWithDelay);
    }

    protected override void FinishTutorial()
    {
        // Stops this step's coroutines, including a scroll that may still be running, before base
        // FinishTutorial unlocks input; the squad then starts walking again.
        StopAllCoroutines();
        CameraControl.StopForcedScroll();
        base.FinishTutorial();
        ReenableSquad();
    }
}
