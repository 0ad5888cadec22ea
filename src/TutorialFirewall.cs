/*
 * Runs the fire wall tutorial from its Start coroutine. The coroutine waits for the tutorial
 * screen, scrolls the camera, waits for a squad centroid and for wave time, and pauses the wave.
 * It then waits until the squad centroid reaches z 6 before halting the squad and opening the
 * dialogue chain. The last dialogue loads a marker. Once the marker loads, the fire wall unlocks,
 * and the first CastFire event resumes the squad, removes the marker and shows the closing speech
 * two seconds later.
 */
using System.Collections;
using UnityEngine;

public class TutorialFirewall : TutorialStep {
	public string firewallMarkerPath;
	GameObject marker;
	bool tutorialCanSkip;
	GameObject ring;

	void OnDestroy() {
		if (firewallMarkerPath != null) {
			GeneralResourceLoad.Instance.ReleaseResource (firewallMarkerPath);
		}
	}

	IEnumerator Start()
	{
		// Skipping is allowed when this wave's ID does not exceed the saved current stage, or on a
		// rerun. For example, wave 3 with currentStage 5 is skippable.
		tutorialCanSkip = currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage || lastTutorialShown == "Firewall";
		lastTutorialShown = "Firewall";
		yield return StartCoroutine (waitTutorialScreenToLoad ());

		ring = tutorialScreen.transform.Find("Panel/Anchor_Center/Ring").gameObject;

		tutorialScreen.CanSkip = tutorialCanSkip;
		StartCoroutine (scrollCamera (0.1f, 0.05f));
		// Polls each frame until the squad has a centroid.
		while (GetSquadCentroid () == null) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds (0.5f);

		yield return StartCoroutine (waitWaveTime(2.5f));

		currentWave.Pause = true;

		Vector3? squadPos = GetSquadCentroid();
		// Holds the squad back from the dialogue until its centroid reaches z 6, or turns null when
		// no walker walks.
		while (squadPos != null && squadPos.Value.z < 6) {
			yield return new WaitForEndOfFrame();
			squadPos = GetSquadCentroid();
		}

		StopSquad ();
		tutorialScreen.SetWizardSpeech ("tutorial_firewall01_mage", true, 1, _2_ShowDialogue);
		ring.SetActive(true);
	}

	void _2_ShowDialogue()
	{
		ring.SetActive(false);
		tutorialScreen.RefreshUISpellsContents(new System.Collections.Generic.List<Element>{Element.Fire});
		tutorialScreen.SetGloveSpeech ("tutorial_firewall02_glove", true, 0, _3_ShowDialogue);
	}

	void _3_ShowDialogue () {
		tutorialScreen.SetWizardSpeech ("tutorial_firewall03_mage", true, 1, _4_ShowDialogue);
	}

	void _4_ShowDialogue () {
		tutorialScreen.SetGloveSpeech ("tutorial_firewall04_glove", true, 2, _5_ShowDialogue);
	}

	void _5_ShowDialogue () {
		tutorialScreen.SetWizardSpeech ("tutorial_firewall05_mage",true,2,_6_ShowDialogue);
	}

	void _6_ShowDialogue () {
		// Skipping is turned off before the interactive part begins.
		tutorialScreen.CanSkip = false;
		GeneralResourceLoad.Instance.LoadResource(firewallMarkerPath, OnPrefabLoaded, false);
	}

	void OnPrefabLoaded(string path, Object prefab)
	{
		marker = (GameObject)Instantiate (prefab);
		marker.transform.position = new Vector3 (0, 0.1f, currentWave.MostAdvancedKrinkle.position.z + 1.5f);
		tutorialScreen.SetRegularSpeech ("tutorial_firewall_swipe_to_create", false, null);
		LockInteraction.LockFireWall = false;
		// Casting is only watched once the marker is placed and the fire wall is unlocked.
		FireWall.CastFire += OnCastFire;
	}

	void OnCastFire(string m)
	{
		ReenableSquad ();
		// Unhooking here means only the first cast advances the tutorial.
		FireWall.CastFire -= OnCastFire;
		tutorialScreen.DisableAllSpeeches();
		if (marker) Destroy (marker);
		// AfterWait is invoked by name, two seconds after the cast.
		Invoke ("AfterWait", 2f);
	}

	void AfterWait()
	{
		tutorialScreen.DisableAllSpeeches();
		tutorialScreen.SetGloveSpeech ("tutorial_firewall06_glove", true, 3, CallFinishTutorialWithDelay);
		StopSquad ();
	}

	/// <summary>
	/// Stops the Start coroutine and the forced scroll before the base finish. The marker is
	/// destroyed here if no cast ever happened.
	/// </summary>
	protected override void FinishTutorial()
	{
		StopAllCoroutines();
		CameraControl.StopForcedScroll();
		base.FinishTutorial();
		ReenableSquad ();
		if (marker) Destroy (marker);
	}
}
