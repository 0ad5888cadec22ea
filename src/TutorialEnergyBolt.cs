/*
 * Drives the energy bolt tutorial as a chain of numbered steps. Invoke calls by method name and
 * speech callbacks lead from Step0 to Step11, and each step records currentStep. Step11 lets the
 * player scroll the camera. OnCameraScrolled switches to Step12 once the camera nears the most
 * advanced krinkle, and hooks the first spawned krinkle's health events. Step12 places a marker
 * and waits for a cross press on the Tutorial layer. Damage without death loops through Step13
 * back to Step12, while death leads to Step14. FinishTutorial cancels pending invokes, stops
 * scrolling and unhooks every handler.
 */
using System.Collections;
using UnityEngine;

public class TutorialEnergyBolt : TutorialStep {
	bool krinkleDied;
	GameObject marker;
	public string energyBoltMarkerPath;
	bool wrongAreaClickOpened;
	Transform mostAdvancedKrinkle;
	GameObject ring;
	bool tutorialCanSkip;

	void Awake() {
		this.krinkleDied = false;
		this.wrongAreaClickOpened = false;
	}

	void OnDestroy() {
		if (energyBoltMarkerPath != null) {
			GeneralResourceLoad.Instance.ReleaseResource (energyBoltMarkerPath);
		}
	}

	IEnumerator Start()
	{
		yield return StartCoroutine (waitTutorialScreenToLoad ());
		// Skipping is allowed when stage progress is past the first stage or this tutorial was the
		// last one shown. The flag is then set below, so a rerun counts as seen.
		tutorialCanSkip = GameProgress.CurrentStageUnlocked > 0 || lastTutorialShown == "EnergyBolt";
		tutorialScreen.CanSkip = tutorialCanSkip;
		lastTutorialShown = "EnergyBolt";
		Step0();
	}

	protected override void FinishTutorial()
	{
		base.FinishTutorial();
        RaltazoPSMoveGestures.Instance.ResetScroll();
		CancelInvoke ();
		CameraControl.StopForcedScroll();
		ReenableSquad ();
		if (marker) 
		{
			Destroy(marker);
		}
        RaltazoPSMoveGestures.Instance.OnCrossPress -= HandleOnCrossPress;
		CameraControl.OnCameraScrolled -= OnCameraScrolled;
		// Only the first spawned krinkle was hooked, so that same one is unhooked. An empty list
		// leaves health null and skips this step.
		Health health = null;
		if (currentWave.SpawnedKrinkles.Count > 0) 
		{
			health = currentWave.SpawnedKrinkles[0].GetComponent<Health>();
		}
		if (health) 
		{
			health.OnDeath -= OnKrinkleDeath;
			health.OnDamage -= OnKrinkleDamage;
		}
	}

	void Step0()
	{
		StartCoroutine (scrollCamera (0, 200));
		// Steps are invoked by name, so renaming a step method breaks the chain without a compile
		// error.
		Invoke ("Step1", 0.6f);
		if (tutorialScreen) {
			tutorialScreen.CanSkip = tutorialCanSkip;
		}
	}

	void Step1()
	{
		currentStep = 1;
		currentWave.Pause = true;
		if (tutorialScreen) {
			tutorialScreen.CanSkip = tutorialCanSkip;
		}

		Invoke ("Step2", 3);
	}

	void Step2()
	{
		StopSquad ();
		currentStep = 2;
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt01a_mage", true, 3, Step3);
	}

	void Step3()
	{
		currentStep = 3;
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt01b_mage", true, 0, Step4);
	}
	
	void Step4()
	{
		currentStep = 4;
		ReenableSquad ();
		tutorialScreen.DisableAllSpeeches ();
		Invoke ("Step5", 2);
	}
	
	void Step5()
	{
		currentStep = 5;
		StopSquad ();
		StartCoroutine(scrollCamera (1, 0.05f));
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt01c_mage", true, 2, Step6);
	}

	void Step6()
	{
		currentStep = 6;
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt02_mage",true,1,Step7);
	}

	void Step7()
	{
		currentStep = 7;
		tutorialScreen.SetGloveSpeech ("tutorial_energybolt03_glove", true, 0, Step8);
	}

	void Step8()
	{
		currentStep = 8;
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt04_mage",true, 1,Step9);
		// The ring is found by path under the tutorial screen, shown here, and hidden again in
		// Step9.
		ring = tutorialScreen.transform.Find("Panel/Anchor_Center/Ring").gameObject;
		ring.SetActive(true);
	}

	void Step9()
	{
		ring.SetActive(false);
		currentStep = 9;
		tutorialScreen.SetGloveSpeech ("tutorial_energybolt05_glove", true, 2, Step10);
	}

	void Step10()
	{
		currentStep = 10;
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt06_mage",true, 3,Step11);
	}

	void Step11()
	{
		currentStep = 11;
		// No callback is passed here, so the chain continues from OnCameraScrolled rather than
		// from the speech.
		tutorialScreen.SetWizardSpeech ("tutorial_energybolt07_mage",false, 3,null);
		CameraControl.scroller = 1;
		LockInteraction.LockStick = false;
		RaltazoPSMoveGestures.Instance.ResetAxisStick();
		// Cached as the reference point for both scroll thresholds and for placing the marker.
		mostAdvancedKrinkle = currentWave.MostAdvancedKrinkle;
		CameraControl.OnCameraScrolled += OnCameraScrolled;
		tutorialScreen.EnableStickArrow(true);
	}

	void Step12()
	{
		currentStep = 12;
		tutorialScreen.SetRegularSpeech ("tutorial_energybolt_tap", false, null);
		LoadingTurnOnOff.isFullscreenLoad = false;
		GeneralResourceLoad.Instance.LoadResource(energyBoltMarkerPath, OnPrefabLoaded, false);
		wrongAreaClickOpened = false;
        RaltazoPSMoveGestures.Instance.OnCrossPress += HandleOnCrossPress;
		tutorialScreen.RefreshUISpellsContents(new System.Collections.Generic.List<Element>{Element.Energy});
	}

    void HandleOnCrossPress(Vector2 cursorPosition)
    {
        Vector3 inputPosition = new Vector3(cursorPosition.x, cursorPosition.y, 0);
        RaycastHit hit;
        // The mask keeps only hits on colliders in the Tutorial layer.
        int layerMask = 1 << LayerMask.NameToLayer("Tutorial");
        if (CurveComponent.Raycast(inputPosition, out hit, layerMask))
        {
            // Unhooking before the cast makes one press cast exactly once. Step12 hooks the
            // handler again for a retry.
            RaltazoPSMoveGestures.Instance.OnCrossPress -= HandleOnCrossPress;
            if (wrongAreaClickOpened)
			{
				tutorialScreen.DisableAllSpeeches();
			}
            // The hit collider receives OnClick, which TutorialBoltArea handles by casting the
            // bolt.
            hit.collider.SendMessage("OnClick");
            OnSpellCast();
        }
        else if (!wrongAreaClickOpened)
        {
            // The wrong-tap hint opens only once per Step12 round, because Step12 resets the flag.
            tutorialScreen.SetGloveSpeech("tutorial_energybolt_wrongtap", false, 1, null);
            wrongAreaClickOpened = true;
        }
    }

	/// <summary>
	/// The bolt hit but did not kill. The camera is force-scrolled back, the squad is halted, and
	/// Step12 runs again after 2 seconds for another tap.
	/// </summary>
	void Step13 () {
		currentStep = 13;
		Invoke ("StopSquad", 2f);
		CameraControl.ForceScroll (-0.1f);
		Invoke ("Step12", 2f);
	}

	void Step14()
	{
		currentStep = 14;
		StopSquad ();
		tutorialScreen.SetGloveSpeech ("tutorial_energybolt08_glove", true, 3, CallFinishTutorialWithDelay);
		// Cancelling after the speech call drops any pending Step13 invokes. The StopForcedScroll
		// invoke is queued after the cancel, so it still runs.
		CancelInvoke ();
		Invoke ("StopForcedScroll", 0.3f);
	}

	void StopForcedScroll () {
		CameraControl.StopForcedScroll ();
	}

	/// <summary>
	/// Works in two phases. Before step 12, with the krinkle at z 30, Step12 starts once the camera
	/// z is at or below 42. Later, once the camera z passes 45, scrolling stops and this handler
	/// unhooks itself.
	/// </summary>
	void OnCameraScrolled(Vector3 camPosition) {
		if (currentStep < 12) {
			if (camPosition.z <= mostAdvancedKrinkle.position.z + 12f) {
				tutorialScreen.EnableStickArrow(false);
				LockInteraction.LockStick = true;
				RaltazoPSMoveGestures.Instance.ResetAxisStick();
				Health krinkleHealth = currentWave.SpawnedKrinkles[0].GetComponent<Health>();
				krinkleHealth.OnDeath += OnKrinkleDeath;
				krinkleHealth.OnDamage += OnKrinkleDamage;
				Step12();
			}
		} 
		else if (camPosition.z > mostAdvancedKrinkle.position.z + 15f) {
			tutorialScreen.EnableStickArrow(false);
			LockInteraction.LockStick = true;
			RaltazoPSMoveGestures.Instance.ResetAxisStick();
			CameraControl.StopForcedScroll();
			CameraControl.OnCameraScrolled -= OnCameraScrolled;
		}
	}

	void OnSpellCast()
	{
		Destroy (marker);
		ReenableSquad ();
	}

	void OnKrinkleDeath(Damage dmg)
	{
		// Cancelling drops the pending StopSquad and Step12 invokes from Step13, so no retry opens
		// after death.
		CancelInvoke ();
		krinkleDied = true;
		Health krinkleHealth = currentWave.SpawnedKrinkles[0].GetComponent<Health>();
		if (krinkleHealth) {
			krinkleHealth.OnDeath -= OnKrinkleDeath;
			krinkleHealth.OnDamage -= OnKrinkleDamage;
		}
		Step14();
	}

	void OnKrinkleDamage(Damage dmg)
	{
		// Damage while the krinkle is still alive counts as a hit that did not kill.
		if (!krinkleDied) {
			Step13();
		}
	}

	void OnPrefabLoaded(string path, Object prefab)
	{
		marker = (GameObject)Instantiate (prefab);
		// Places the marker 1.5 units beyond the krinkle along z, at height 0.1.
		marker.transform.position = new Vector3 (0, 0.1f, mostAdvancedKrinkle.position.z + 1.5f);
	}
}
