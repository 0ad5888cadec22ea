/*
 * Shows a combo result and its score. UpdateScore counts the score label to the base score and
 * shows only the multiplier object for the given multiplier. It plays a sound when that object was
 * hidden before, and Update scrolls that object's material texture offset upward until it reaches
 * 0.2. FinishedScaleAnimation then counts the label to the score times the multiplier. It
 * schedules FinishedScoreAnimation, which clears the label and stops the scrolling. Game finish
 * and unload events call FinishedCombo, which sends "Play" to the shown multiplier object.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ComboFeedback : MonoBehaviour
{
  public List<GameObject> multipliers;
	public List<MeshRenderer> multiplierMats;
	public UILabelNumberAnimation score;
	
	Material mat;
	float time;
	float step;
	Vector2 offset;
	bool canUpdate = false;

	int currentMultiplier;
	int currentScore;
        int animateCounter;
	
	public void UpdateScore(int score, int multiplier, float duration) {
                animateCounter = 0;
		this.score.Animate(string.Empty, score, string.Empty, null);
                animateCounter++;
		// The multiplier arrives 1-based and becomes an index, clamped to the last object. For
		// example, 4 with three objects gives index 2.
		multiplier--;
		if (multiplier > multipliers.Count-1) {
			multiplier = multipliers.Count-1;
		}
        
        for (int i = 0; i < multipliers.Count; i++) {
            if (!multipliers[i].activeSelf && i == multiplier){
                SoundFXManager.RePlay("Combo");
            }
            multipliers[i].SetActive (i == multiplier);
        }
        
		currentMultiplier = multiplier;
		currentScore = score;
                
		enabled = true;
		multipliers[currentMultiplier].SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		mat = multiplierMats[multiplier].material;
		
		// The step is fixed from this frame's deltaTime. With duration 1 and deltaTime 0.02 it is
		// 0.004, which reaches 0.2 after 50 frames.
		step = 0.2f/duration * Time.deltaTime;
		offset = new Vector2(0, 0);
		mat.mainTextureOffset = offset;
		canUpdate = true;
	}

	public void FinishedCombo () {
		if (multipliers[currentMultiplier]) {
			multipliers[currentMultiplier].SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Awake() {
		GameCycle.OnGameFinished += OnGameFinished;
		GameCycle.OnGameUnloaded += OnGameFinished;
	}

	void OnDestroy() {
		GameCycle.OnGameFinished -= OnGameFinished;
		GameCycle.OnGameUnloaded -= OnGameFinished;
	}

	void Update () {
		if (GameCycle.paused || !canUpdate) {
			return;
		}

		if (offset.y >= 0.2) {
			enabled = false;
			return;
		}

		offset.y += step;
		mat.mainTextureOffset = offset;
	}

        void FinishedScaleAnimation() {
            animateCounter++;
            Invoke("FinishedScoreAnimation", .6f);
            score.Animate(string.Empty, currentScore * (currentMultiplier + 1), string.Empty, null);
        }
        
	void FinishedScoreAnimation() {
        // The counter is 1 after UpdateScore and 2 after FinishedScaleAnimation. The label is
        // cleared only after the multiplied score has been counted.
        if (animateCounter == 1) {//wait the score increases
            return;
        }
        
        score.ResetScore();
		canUpdate = false;
	}

	void OnGameFinished() {
		FinishedCombo();
	}
}
