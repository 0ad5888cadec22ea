/*
 * Runs a short, unskippable tutorial. Once the tutorial screen loads, it pauses the wave, keeps
 * halting the squad every half second, and chains two dialogue callbacks. The last callback ends
 * the halting loop. FinishTutorial then unlocks interaction, marks this tutorial done in the save
 * data, autosaves and re-enables the squad.
 */
using System.Collections;
using UnityEngine;

public class TutorialBrokenRing : TutorialStep {

	private IEnumerator Start() {
		yield return StartCoroutine (waitTutorialScreenToLoad ());
		tutorialScreen.CanSkip = false;
		currentWave.Pause = true;
		StartCoroutine (stopSquadCoroutine());
		tutorialScreen.SetWizardSpeech("tutorial_brokenRing_mage", true, 0, _2_ShowDialogue);
	}

	IEnumerator stopSquadCoroutine()
	{
		// The loop only ends through StopAllCoroutines in _3_ShowDialogue.
		while (true) 
		{
			StopSquad();
			yield return new WaitForSeconds(0.5f);
		}
	}

	void _2_ShowDialogue()
	{
		tutorialScreen.SetHelp(_3_ShowDialogue);
	}

	void _3_ShowDialogue()
	{
		StopAllCoroutines();
		FinishTutorial ();
	}

	void ForceBrokenFinish()
	{
		currentWave.Pause = false;
		LockInteraction.LockAllPowerups = false;
		LockInteraction.LockAllSpells = false;
		LockInteraction.LockStick = false;
		TutorialManager.FinishedTutorial ();
		ReenableSquad ();
	}

	protected override void FinishTutorial()
	{
		currentWave.Pause = false;
		LockInteraction.LockAllPowerups = false;
		LockInteraction.LockAllSpells = false;
		LockInteraction.LockStick = false;
		SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone = true;
		SaveGameVita.Instance.AutoSave(null, false);
		TutorialManager.FinishedTutorial ();
		ReenableSquad ();
	}
}
