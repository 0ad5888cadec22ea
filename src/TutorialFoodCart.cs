/*
 * Teaches the food consumable. After the screen loads, it pauses the wave, keeps halting the
 * squad, forces a food barrel spawn and waits until the barrel reaches z 8. Breaking the barrel,
 * picking the power-up and using it form an event chain in which each handler unhooks itself and
 * hooks the next. Using the food casts it at (0,0,10) and resumes the wave. WatchFoodAttraction
 * then waits for the attraction to gain a target before pausing again and closing.
 */
using System.Collections;
using UnityEngine;

public class TutorialFoodCart : TutorialStep {
	bool tutorialCanSkip;
	
	IEnumerator Start()
	{
		// Uses the same skip rule as the other tutorials: a wave at or below the saved stage, or a
		// rerun.
		tutorialCanSkip = currentWave.ID <= SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage  || lastTutorialShown == "Food";
		lastTutorialShown = "Food";
		yield return StartCoroutine (waitTutorialScreenToLoad());
		currentWave.Pause = true;
		tutorialScreen.CanSkip = tutorialCanSkip;
		
		StartCoroutine (scrollCamera (0.2f, 0.05f));
		StartCoroutine (stopSquadCoroutine());
		currentWave.ForceSpawnBarrel("Food",-9);
		
		Vector3? barrelPos = GetBarrelCentroid();
		// A null centroid means the barrel is not there yet, so the loop keeps waiting. At z 7.9
		// it also keeps waiting, and it stops once z reaches 8.
		while (barrelPos == null || barrelPos.Value.z < 8) {
			yield return new WaitForEndOfFrame();
			barrelPos = GetBarrelCentroid();
		}
		
		StopBarrel ();
		tutorialScreen.SetWizardSpeech ("tutorial_firstConsumable01_mage", true, 1, _2_ShowDialogue);
	}

	void _2_ShowDialogue () {
		tutorialScreen.CanSkip = false;
		// Only the first spawned barrel is watched.
		currentWave.SpawnedBarrels[0].OnDeath += OnBarrelBreak;
		LockInteraction.LockAllSpells = false;
		tutorialScreen.RefreshUISpellsContents(SkillManager.GetEnabledSpells ());
		tutorialScreen.SetRegularSpeech ("tutorial_firstConsumable01_break_barrel", false, null);
	}
	
	void OnBarrelBreak(Damage d) {
		currentWave.SpawnedBarrels[0].OnDeath -= OnBarrelBreak;
		// Spells are locked again once the barrel breaks, and the food button's UIButtonMessage
		// target is set to this GameObject.
		LockInteraction.LockAllSpells = true;
		((UIButtonMessage)tutorialScreen.food.GetComponent (typeof(UIButtonMessage))).target = gameObject;
		
		tutorialScreen.SetRegularSpeech ("tutorial_firstConsumable01_select_food", false, null);
		SkillManager.OnPowerUpPicked += HandleOnPowerUpPicked;
	}

	void HandleOnPowerUpPicked(PowerUp pickedPowerUp) {
		tutorialScreen.SetRegularSpeech ("tutorial_firstConsumable01_use_food", false, null);
		tutorialScreen.EnablePowerUpButton(pickedPowerUp.type);
		SkillManager.OnPowerUpPicked -= HandleOnPowerUpPicked;
		LockInteraction.LockAllPowerups = false;
		SkillManager.OnPowerUpUsed += OnPowerUpUsed;
		tutorialScreen.food.SetActive(true);
	}
	
	void SpawnFoodCart()
	{
		SkillManager.Food.Cast(new Vector3(0,0,10), true);
		tutorialScreen.food.SetActive(false);
	}
	
	void OnPowerUpUsed(PowerUp powerup)
	{
		tutorialScreen.DisableAllSpeeches();
		LockInteraction.LockStick = false;
		SkillManager.OnPowerUpUsed -= OnPowerUpUsed;
		LockInteraction.LockAllPowerups = true;
		SkillManager.Food.Cast(new Vector3(0,0,10), true);
		currentWave.Pause = false;
		// This ends the stopSquad loop started in Start before the squad is re-enabled.
		// WatchFoodAttraction is started afterwards, so this call does not stop it.
		StopAllCoroutines();
		ReenableSquad ();
		StartCoroutine(WatchFoodAttraction());
	}

	IEnumerator WatchFoodAttraction()
	{
		yield return new WaitForEndOfFrame();

		FoodAtraction foodAtraction = (FoodAtraction)FindObjectOfType (typeof(FoodAtraction));

		// Polls each frame until the attraction holds at least one target.
		while (foodAtraction.targets.Count == 0)
		{
			yield return new WaitForEndOfFrame();
		}
		tutorialScreen.SetGloveSpeech ("tutorial_firstConsumable02_glove", true, 3, CallFinishTutorialWithDelay);
		currentWave.Pause = true;
		StartCoroutine(stopSquadCoroutine());
	}
	
	protected override void FinishTutorial()
	{
		// Stops the stopSquad loop restarted by WatchFoodAttraction, along with any other running
		// coroutine.
		StopAllCoroutines();
		CameraControl.StopForcedScroll();
		base.FinishTutorial();
		currentWave.Pause = false;
		StopAllCoroutines();
		ReenableSquad ();
	}
}
