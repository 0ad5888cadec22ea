/*
 * Halts the squad at a set depth, plays a six-line dialogue, then places a marker and waits for
 * the player to cast mud before releasing the squad. Start drives the sequence. The last speech
 * callback loads the marker, OnPrefabLoaded places it and hooks Mud.CastMud, and OnCastMud
 * schedules AfterWait, whose closing speech ends the step.
 */
using UnityEngine;
using System.Collections;

public class TutorialMud : TutorialStep
{
    public string mudMarkerPath;
    private GameObject marker;

    private GameObject ring;

    void OnDestroy()
    {
        if (mudMarkerPath != null)
        {
            GeneralResourceLoad.Instance.ReleaseResource(mudMarkerPath);
        }
    }

    private IEnumerator Start()
    {
        
        yield return StartCoroutine(waitTutorialScreenToLoad());
        ring = tutorialScreen.transform.Find("Panel/Anchor_Center/Ring").gameObject;
        
		// Skip is allowed if saved progress already covers this wave's ID, or this same tutorial
		// was shown last.
		tutorialScreen.CanSkip = (currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage) || lastTutorialShown == "mud";
		lastTutorialShown = "mud";
		
        StartCoroutine(scrollCamera(0f, 0.05f));

        while (GetSquadCentroid() == null) yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(waitWaveTime(2.5f));
        currentWave.Pause = true;
        Vector3? squadPos = GetSquadCentroid();
        // Polls until the squad centroid reaches z = -16 (or turns null when no walker walks), then
        // stops the squad there.
        while (squadPos != null && squadPos.Value.z < -16f)
        {
            yield return new WaitForEndOfFrame();
            squadPos = GetSquadCentroid();
        }
        StopSquad();

        // Callbacks chain the speeches in order; the sixth turns off skipping and loads the marker
        // prefab.
        tutorialScreen.SetWizardSpeech("tutorial_mudpit01_mage", true, 1, () =>
        {
            ring.SetActive(false);
            tutorialScreen.RefreshUISpellsContents(new System.Collections.Generic.List<Element>() { Element.Earth });
            tutorialScreen.SetGloveSpeech("tutorial_mudpit02_glove", true, 2, () =>
            {
                tutorialScreen.SetWizardSpeech("tutorial_mudpit03_mage", true, 0, () =>
                {
                    tutorialScreen.SetGloveSpeech("tutorial_mudpit04_glove", true, 1, () =>
                    {
                        tutorialScreen.SetWizardSpeech("tutorial_mudpit05_mage", true, 2, () =>
                        {
                            tutorialScreen.SetWizardSpeech("tutorial_mudpit06_mage", true, 3, () =>
                            {
                                tutorialScreen.CanSkip = false;
                                GeneralResourceLoad.Instance.LoadResource(mudMarkerPath, OnPrefabLoaded);
                            });
                        });
                    });
                });
            });
        });

        ring.SetActive(true);
    }

    private void OnPrefabLoaded(string path, Object prefab)
    {
        marker = Instantiate(prefab) as GameObject;
        // The marker sits 1.5 units ahead in z of the leading krinkle, 0.1 above ground: a krinkle
        // at z = -16.2 puts it at z = -14.7.
        marker.transform.position = new Vector3(0, 0.1f, currentWave.MostAdvancedKrinkle.position.z + 1.5f);

        tutorialScreen.SetRegularSpeech("tutorial_mud_swipe_to_create", false);
        LockInteraction.LockMud = false;
        // The listener is added only after the mud lock is lifted, so nothing cast before this
        // point counts.
        Mud.CastMud += OnCastMud;
    }

    void OnCastMud(string m)
    {
        // Any mud cast ends the wait; the string argument is ignored.
        ReenableSquad();

        Mud.CastMud -= OnCastMud;
        tutorialScreen.DisableAllSpeeches();
        if (marker) Destroy(marker);
        // AfterWait is found by name after 2 s, and it halts the squad again for the closing
        // speech.
        Invoke("AfterWait", 2f);
    }
    void AfterWait()
    {
        tutorialScreen.DisableAllSpeeches();
        tutorialScreen.SetGloveSpeech("tutorial_mudpit07_glove", true, 0, CallFinishTutorialWithDelay);
        StopSquad();
    }

	protected override void FinishTutorial()
	{
		StopAllCoroutines();
		CameraControl.StopForcedScroll();
		base.FinishTutorial();

		ReenableSquad();
		if (marker) Destroy(marker);
	}

}
