/*
 * Scripted wind tutorial on the same pattern: the squad walks to a set depth and freezes, speeches
 * explain the air spell, and the last speech loads a marker prefab. OnPrefabLoaded places the
 * marker and starts listening for spell attempts. The first air attempt restarts the squad and
 * removes the marker, and 1.5 s later AfterWait freezes the squad again for a closing speech that
 * ends in FinishTutorial.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialWind : TutorialStep
{
    public string windMarkerPath;
    GameObject marker;
    private bool tutorialCanSkip;
    private GameObject ring;

    void OnDestroy()
    {
        // Releases the resource named by windMarkerPath and drops the spell-attempt handler, which
        // stays subscribed if the tutorial ends before an air attempt.
        if(windMarkerPath != null)
        {
            GeneralResourceLoad.Instance.ReleaseResource(windMarkerPath);
        }
        SkillManager.OnTrySpellCast -= OnTrySpellCast;
    }

    private IEnumerator Start()
    {
        tutorialCanSkip = currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage || lastTutorialShown == "wind";
        lastTutorialShown = "wind";

        yield return StartCoroutine(waitTutorialScreenToLoad());
        // The ring is looked up by path under the tutorial screen, so the screen must be loaded
        // first; if the child is missing, .gameObject throws here.
        ring = tutorialScreen.transform.Find("Panel/Anchor_Center/Ring").gameObject;
        tutorialScreen.CanSkip = tutorialCanSkip;

        StartCoroutine(scrollCamera(.1f, .05f));

        while (GetSquadCentroid() == null)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(.5f);
        yield return StartCoroutine(waitWaveTime(2.5f));
        currentWave.Pause = true;
        var squadPos = GetSquadCentroid();
        // Waits until the squad centroid reaches z 6 (or no walker walks) before freezing it.
        while (squadPos != null && squadPos.Value.z < 6)
        {
            yield return new WaitForEndOfFrame();
            squadPos = GetSquadCentroid();
        }
        StopSquad();
        
        tutorialScreen.SetWizardSpeech("tutorial_tornado01_mage", true, 1, () =>
        {
            ring.SetActive(false);
            // Limits the spell panel to the air element for this tutorial.
            tutorialScreen.RefreshUISpellsContents(new System.Collections.Generic.List<Element> { Element.Air });
            tutorialScreen.SetGloveSpeech("tutorial_tornado02_glove", true, 0, () =>
            {
                tutorialScreen.SetWizardSpeech("tutorial_tornado03_mage", true, 2, () =>
                {
                    tutorialScreen.SetGloveSpeech("tutorial_tornado04_glove", true, 1, () =>
                    {
                        tutorialScreen.SetWizardSpeech("tutorial_tornado05_mage", true, 3, () =>
                        {
							// Skipping is turned off just before the marker appears.
							tutorialScreen.CanSkip = false;
							GeneralResourceLoad.Instance.LoadResource(windMarkerPath, OnPrefabLoaded);
                        });
                    });
                });
            });
        });
        // Runs right after the speech chain starts; the first speech's callback hides the ring
        // again.
        ring.SetActive(true);
    }

    private void OnPrefabLoaded(string path, UnityEngine.Object prefab)
    {
        marker = (GameObject)Instantiate(prefab);
        // Places the marker 1.5 units ahead in z of the most advanced krinkle, just above the
        // ground. A lead krinkle at z 6.2 puts it at (0, 0.1, 7.7).
        marker.transform.position = new Vector3(0, 0.1f, (currentWave.MostAdvancedKrinkle.position.z + 1.5f));
        tutorialScreen.SetRegularSpeech("tutorial_tornado_swipe_to_create", false, null);
        LockInteraction.LockWaveOfAir = false;
        // OnTrySpellCast reacts to a cast attempt, not only to a completed cast.
        SkillManager.OnTrySpellCast += OnTrySpellCast;
    }

    private void OnTrySpellCast(Spell spell)
    {
        if (spell.spellType == Element.Air)
        {
            ReenableSquad();
            SkillManager.OnTrySpellCast -= OnTrySpellCast;
            tutorialScreen.DisableAllSpeeches();
            Invoke("AfterWait", 1.5f);
            if (marker)
            {
                Destroy(marker);
            }
        }
    }

    private void AfterWait()
    {
        tutorialScreen.DisableAllSpeeches();
        tutorialScreen.SetGloveSpeech("tutorial_tornado06_glove", true, 0, CallFinishTutorialWithDelay);
        // Freezes the squad that was restarted on the air attempt, holding it still during the
        // closing speech; FinishTutorial restarts it.
        StopSquad();
    }

    protected override void FinishTutorial()
    {
        StopAllCoroutines();
        CameraControl.StopForcedScroll();
        base.FinishTutorial();
        ReenableSquad();
        if (marker)
        {
            Destroy(marker);
        }
    }
}
