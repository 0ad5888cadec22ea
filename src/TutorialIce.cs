/*
 * Halts the squad at a set depth, runs a dialogue chain, then places a marker and waits for a
 * water spell before letting the squad move on. Start drives the sequence. The last speech
 * callback loads the marker, OnPrefabLoaded places it and starts listening for spells, and
 * OnSpellCast schedules AfterWait, whose closing speech ends the step.
 */
using UnityEngine;
using System.Collections;

public class TutorialIce : TutorialStep
{
    public string iceMarkerPath;
    private GameObject marker;
    private bool tutorialCanSkip = false;

    private GameObject ring;

    void OnDestroy()
    {
        if (iceMarkerPath != null)
        {
            GeneralResourceLoad.Instance.ReleaseResource(iceMarkerPath);
        }
        SkillManager.OnSpellCast -= OnSpellCast;
    }
    
    private IEnumerator Start()
    {
		// Skipping is allowed when the saved progression has already reached this wave's ID, or
		// when this same tutorial was the last one shown.
		tutorialCanSkip = (currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage) || lastTutorialShown == "Ice";
		lastTutorialShown = "Ice";
		
        yield return StartCoroutine(waitTutorialScreenToLoad());
        ring = tutorialScreen.transform.Find("Panel/Anchor_Center/Ring").gameObject;

        tutorialScreen.CanSkip = tutorialCanSkip;
        StartCoroutine(scrollCamera(0f, 0.05f));

        while (GetSquadCentroid() == null) yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(waitWaveTime(2.5f));
        currentWave.Pause = true;
        
        Vector3? squadPos = GetSquadCentroid();
        // Polls each frame until the squad centroid reaches z = -16, or turns null when no walker
        // walks.
        while (squadPos != null && squadPos.Value.z < -16f)
        {
            yield return new WaitForEndOfFrame();
            squadPos = GetSquadCentroid();
        }
        StopSquad();

        // Each speech's callback starts the next, so the steps run strictly in order; only the
        // final one turns off skipping and starts the marker load.
        tutorialScreen.SetWizardSpeech("tutorial_icecrown01", true, 1, () =>
        {
            ring.SetActive(false);
            tutorialScreen.RefreshUISpellsContents(new System.Collections.Generic.List<Element>() { Element.Water});
            tutorialScreen.SetGloveSpeech("tutorial_icecrown02", true, 0, () =>
            {
                tutorialScreen.SetWizardSpeech("tutorial_icecrown03", true, 3, () =>
                {
                    tutorialScreen.SetWizardSpeech("tutorial_icecrown04", true, 1, () =>
                    {
                        tutorialScreen.SetGloveSpeech("tutorial_icecrown05", true, 2, () =>
                        {
                            tutorialScreen.CanSkip = false;
                            GeneralResourceLoad.Instance.LoadResource(iceMarkerPath, OnPrefabLoaded);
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
        // Puts the marker 1.5 units past the most advanced krinkle in z, just above the ground: a
        // krinkle at z = -16 gives a marker at z = -14.5.
        marker.transform.position = new Vector3(0, 0.1f, currentWave.MostAdvancedKrinkle.position.z + 1.5f);

            tutorialScreen.SetRegularSpeech("tutorial_ice_hold_to_create", false);
            LockInteraction.LockIceCrown = false;
            SkillManager.OnSpellCast    += OnSpellCast;
	}

	void OnSpellCast(Spell spell)
    {
        if (spell.spellType == Element.Water)
        {
            ReenableSquad();

            SkillManager.OnSpellCast -= OnSpellCast;
            tutorialScreen.DisableAllSpeeches();
            // Invoke finds AfterWait by its name, so renaming that method silently stops the step
            // from finishing.
            Invoke("AfterWait", 1.5f);
			if (marker) Destroy(marker);
        }
    }
    void AfterWait()
    {
        tutorialScreen.DisableAllSpeeches();
        tutorialScreen.SetGloveSpeech("tutorial_icecrown06", true, 3, CallFinishTutorialWithDelay);
        StopSquad();
    }

	protected override void FinishTutorial()
	{
		// Stopping coroutines first halts the camera scroll and any polling loop still running in
		// Start.
		StopAllCoroutines();
		CameraControl.StopForcedScroll();
		base.FinishTutorial();

		ReenableSquad();
		if (marker) Destroy(marker);
	}

    
    
}
