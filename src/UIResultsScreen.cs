/*
 * Runs the end-of-stage results screen. On Open it shows victory or defeat art, saves progress
 * after a win, animates the score, stars and chest, and greys out the four navigation buttons.
 * OnEndAnimations re-enables the buttons once the score animation ends or SkipResults forces every
 * animation to its final state. Buttons map by their id into actionArray, and in cursor mode
 * OnButtonPress moves a wrapping highlight and confirms through UnpressSelectedButton. Retry and
 * Next reload through the LoadStage coroutine, and OnEndLoading then starts the game. On stage IDs
 * divisible by 20, Next plays a video, which leads to map selection, the credits or the gate
 * screen.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class UIResultsScreen : UIScreen
{
    /// <summary>
    /// Set from GameProgress.SaveOnStageEnd after a victory, and cleared when Gems exceed 10. While
    /// it is true, the navigation actions return early and OnVideoFinish goes to the gate screen
    /// instead of loading.
    /// </summary>
    public bool lockControlsUntilAnimationReachsEnd;
	/// <summary>
	/// True when the unlocked stage count has reached the current wave ID. Open and SkipResults
	/// recompute it, and PlayVideo passes it on.
	/// </summary>
	public static bool skipCutScene;
	public UILabelNumberAnimation scoreLabels;
	public UILabel resultLabel;
	public UIResultsChest chest;
	public UITweener flawlessAnimation;
	public Animator resultLabelAnimation;
	public DelayAnimation starsIncoming;
	/// <summary>
	/// Indexed as stars 0, 1 and 2 through StarPercentage.
	/// </summary>
	public List<FillSpriteAnimation> newStarAnimations;
	public List<string> starSounds = new List<string>();
	public GameObject krinkleDefeat;
	public GameObject krinkleVictory;
	public GameObject robotVictory;
	public GameObject robotDefeat;
	public GameObject undeadVictory;
	public GameObject undeadDefeat;
	public GameObject kingVictory;
	public GameObject kingDefeated;
	/// <summary>
	/// buttons and buttonLabels are indexed in parallel. Position i must match actionArray[i], so 0
	/// is Workshop, 1 LevelSelect, 2 Retry and 3 Next.
	/// </summary>
	public List<UIResultButtomScale> buttons;
	public List<UILabel> buttonLabels;
	public GameObject skipButton;
	public GameObject wizardDefeat;
	public GameObject wizardVictory;
	UIResultButtomScale currentButton;
	Action[] actionArray;
	List<GameObject> images = new List<GameObject>();
	/// <summary>
	/// The highlighted button in cursor navigation. It runs 0 to 2 after a defeat and 0 to 3 after
	/// a victory.
	/// </summary>
	int index;
	/// <summary>
	/// Set once a screen change has started, so LevelSelect, Workshop and Next refuse to start a
	/// second one.
	/// </summary>
	bool navigationButtonClicked;
	public bool isAnimatingResults;
	/// <summary>
	/// Makes SkipResults run once per opening and makes AddFlawlessBonus do nothing after a skip.
	/// </summary>
	bool skipped;
	bool unlockedGem;
	/// <summary>
	/// While true, the cross button skips the results instead of confirming a button.
	/// </summary>
	bool skipEnable;
	/// <summary>
	/// Set on a three-star victory when the saved record did not already have three stars and Gems
	/// are at most 10. OnEndAnimations then leaves the buttons disabled, and arrow input is
	/// ignored.
	/// </summary>
	bool toGate;
	bool isPlayingVideo;
	bool scoreNull;
	int starSoundIndex=0;

	public void ResetStarSound() {
		starSoundIndex = 0;
	}
	public void PlayStarSound() {
		// Plays the sounds in turn; starSoundIndex wraps to 0 after the last, so three stars with two sounds
		// play 0, 1, 0. An empty starSounds list throws here.
		SoundFXManager.Play (starSounds[starSoundIndex],false);
		starSoundIndex = (starSoundIndex + 1) % starSounds.Count;
	}
	
	protected override void Awake()
	{
		base.Awake();
		// This order fixes the id-to-action mapping: a button with _id 2 runs Retry.
		actionArray = new Action[]{Workshop, LevelSelect, Retry, Next};
		images.Add(krinkleDefeat);
		images.Add(krinkleVictory);
		images.Add(robotVictory);
		images.Add(robotDefeat);
		images.Add(undeadVictory);
		images.Add(undeadDefeat);
		images.Add(kingVictory);
		images.Add(kingDefeated);
		images.Add(wizardDefeat); 
		images.Add(wizardVictory); 
		// Without a cursor, Next starts out as the selected button.
		if(!RaltazoInput.useCursor){
			currentButton = buttons[3]; 
		}
	}

	/// <summary>
	/// In cursor mode, pressing a button only selects it, and pressing the same one again runs its
	/// action. Without a cursor, the action runs on the first press: selected 3, press 1 gives
	/// Unpressed on 3 and runs LevelSelect.
	/// </summary>
	public void UnpressSelectedButton(UIResultButtomScale pButton)
	{
		// True when the pressed button is already the selected one; it stops the action from
		// running twice below.
		bool sameButton = false; 
		if(currentButton != null){
			if(pButton._id != currentButton._id){
				currentButton.Unpressed();
			}
			else{
				sameButton = true;
				actionArray[pButton._id]();
			}
		}
		currentButton = pButton;
		if(!RaltazoInput.useCursor && !sameButton){
			actionArray[currentButton._id]();
		}
	}

	public override void Open()
	{
		// The stick is locked again after SetResultImages. Close unlocks it.
		LockInteraction.LockStick = true;
		ResetStarSound ();
		skipped = false;
		navigationButtonClicked = false;
		if(RaltazoInput.useCursor){
			// An earlier opening's pick would run again when the highlight lands on it.
			currentButton = null;
		}
		skipEnable = false;
		toGate = false;
		skipButton.SetActive(false);
		UIResultsScreen.skipCutScene = GameProgress.CurrentStageUnlocked >= GameManager.LevelManager.CurrentWave.ID;
		// Only stars is assigned here; score gets its value in each branch. Passing false counts
		// the flawless bonus: score 900 plus bonus 200 against MinPoint3Star 1000 gives 3 stars.
		int score, stars = StarCount(false);
		unlockedGem = false;

		SetResultImages();

		LockInteraction.LockStick = true;

		// Read before the flag is forced to true below, so SaveOnStageEnd gets the value from
		// before this opening.
		bool playedLevelBefore = SaveGameVita.Instance.saveDataVita.data.resumedGame;
		GameCycle.playing = false;
		isAnimatingResults = true;
		isPlayingVideo = false;
	
		// All buttons are tinted grey and their colliders turned off until OnEndAnimations or the
		// zero-score path enables them.
		DisableButtons(true);
		if(!SaveGameVita.Instance.saveDataVita.data.resumedGame)
		{
			SaveGameVita.Instance.saveDataVita.data.resumedGame = true;
		}

		lockControlsUntilAnimationReachsEnd = false;
		if(!GameManager.StageVictory)
		{
			resultLabel.text = Localization.Localize("stageResult_text_Defeated");
			score = GameManager.Score;
			base.Open();

			scoreLabels.delay = 0.0f;
			if(RaltazoInput.useCursor){
				RaltazoInput.Instance.OnButtonPress += OnButtonPress;
			}
			// A positive score animates and can be skipped, and its end calls OnEndAnimations.
			if(score>0){
				skipEnable = true;
				skipButton.SetActive(true);
				scoreLabels.Animate(Localization.Localize("text_score"), score, string.Empty, OnEndAnimations);
			}else {
				// With a score of zero nothing animates. The label is set directly, Retry is
				// highlighted, and buttons 0 to 2 are enabled at once while Next stays grey.
				index = 2;
				if(RaltazoInput.useCursor){
					buttons[index].OnPress(true);
				}
				scoreLabels.SetLabel(Localization.Localize("text_score"), score, string.Empty);
				this.scoreNull = true;
				for(int i=0; i<3;i++){
					DisableButtons(false,i);
				}
			}
			resultLabelAnimation.SetBool("Stop",true);
		}
		else
		{	
			//Achievement
			if(GameManager.LevelManager.CurrentWave.ID == 60)
			{
				AchievementManager.EarnAchievement("beat_king");
			}else if(GameManager.LevelManager.CurrentWave.ID == 40)
			{
				AchievementManager.EarnAchievement("beat_undead");
			}else if(GameManager.LevelManager.CurrentWave.ID == 20)
			{
				AchievementManager.EarnAchievement("beat_mecha");
			}

			//Achievement
			else if(GameManager.LevelManager.CurrentWave.ID == 35)
			{
				AchievementManager.EarnAchievement("stage_35_completed");
			}

			//Achievement
			else if(GameManager.LevelManager.CurrentWave.ID == 1)
			{
				AchievementManager.EarnAchievement("stage_1_completed");
			}

			resultLabel.text = Localization.Localize("stageResult_text_victory");
			score = GameManager.Score;
			int stageNumber = GameManager.LevelManager.CurrentWave.ID;
			SaveDataVita.SaveDataT save = SaveGameVita.Instance.saveDataVita.data;
			// Read before SaveOnStageEnd, so it reflects the stored record. Stage IDs start at 1,
			// hence stage[ID - 1].
			unlockedGem = save.gameProgression.stage[stageNumber - 1].starsCount == 3;
			// Only the saved score includes NoDmgBonus. The label animation below starts from the
			// plain score.
			int finalScore = GameManager.FlawlessStage ? score + GameManager.LevelManager.CurrentWave.NoDmgBonus : score;

			lockControlsUntilAnimationReachsEnd = GameProgress.SaveOnStageEnd(
				GameManager.LevelManager.CurrentWave.ID, 
				stars, 
				finalScore,
				GameManager.FlawlessStage,
				playedLevelBefore);
			if(UINamespace.Workshop.Gems > 10){
				lockControlsUntilAnimationReachsEnd = false;
			}

			// Skip stays hidden only when the lock is set, stars are 3 and the stored record
			// lacked three stars. In every other case it is shown here or below.
			if(!lockControlsUntilAnimationReachsEnd)
			{
				skipEnable = true;
				skipButton.SetActive(true);
			}

			starsIncoming.Animate();
			for(int i = 0; i < newStarAnimations.Count; ++i)
			{
				newStarAnimations[i].Animate(StarPercentage(i));
			}
			if(unlockedGem || stars != 3){
				skipEnable = true;
				skipButton.SetActive(true);
			}

			if(!unlockedGem && UINamespace.Workshop.Gems <= 10 && stars == 3){
				toGate = true;
			}

			base.Open();
			scoreLabels.Animate(Localization.Localize("text_score"), score, string.Empty, OnEndAnimations);

			// King stages have no chest reward; elsewhere the chest receives the star count and
			// the gem flag.
			if(LevelManager.IsKingStage)
			{
				chest.DisableChest();
			}
			else
			{
				chest.UnlockStars(stars, unlockedGem);
			}

			if(GameManager.FlawlessStage)
			{
				// The cheers are timed to the flawless tween's delay. CancelInvoke in Close,
				// SkipResults and the navigation actions drops a pending call.
				Invoke("playCheers", flawlessAnimation.delay);
				flawlessAnimation.Play(true);
			}
			else
			{
				flawlessAnimation.gameObject.SetActive(false);
			}

			// After a victory, Next is the starting highlight.
			index = 3;
			if(RaltazoInput.useCursor){
				RaltazoInput.Instance.OnButtonPress += OnButtonPress;
			}
		}
	}

	void playCheers() {
		SoundFXManager.Play ("Victory_Cheers",false);
	}
	public override void Close()
	{	
		// Stops a pending playCheers before the screen goes away.
		CancelInvoke();
		
		chest.gema.SetActive(false);
		chest.enabled = false;
		LockInteraction.LockStick = false;
		// Menu music is left playing; any other track is stopped.
		if(SoundMusicManager.Instance.activeMusic != "MusicMenu")
		{
			SoundMusicManager.Stop();		
		}
		SoundFXManager.StopAll();
		LockInteraction.LockStick = false;

		// Open subscribes again on every opening, so this removal keeps one handler per visit.
		if(RaltazoInput.useCursor){
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		}
		base.Close();
	}

	/// <summary>
	/// Order matters. In skip mode the cross only skips. Otherwise the cross confirms the current
	/// button. Arrows are ignored when toGate is set or after a won stage with an ID divisible by
	/// 20. Arrows wrap over 3 buttons after a defeat and 4 after a victory: on a victory, 3 plus
	/// right gives 4 % 4 = 0, and on a defeat, 0 plus left gives -1 + 3 = 2.
	/// </summary>
	void OnButtonPress(RaltazoInput.Button button){
		if(LockInteraction.LockedInput()){
			return;
		}
		if(skipEnable ){
			if(button == RaltazoInput.Button.PS_Cross){
				SkipResults();
			}
			return;
		}
		if(button == RaltazoInput.Button.PS_Cross){
			UnpressSelectedButton(currentButton);
		}
		if(toGate){
			return;
		}
		if(GameManager.LevelManager.CurrentWave.ID % 20 == 0 && GameManager.StageVictory){
			return;
		}
		if(button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1){
			index++;
			if(!GameManager.StageVictory ){
				index %= 3;
			}
			else{
				index %= 4;
			}
			buttons[index].OnPress(true);
		}
		if(button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1){
			index--;
			if(index < 0){
				if(!GameManager.StageVictory){
					index += 3;
				}
				else{
					index += 4;
				}
			}
			buttons[index].OnPress(true);
		}
	}

	/// <summary>
	/// A negative index means every button and label; any other value tints the single entry at
	/// that index in both lists.
	/// </summary>
	void DisableButtons(bool disable, int index=-1){
		if(index < 0){
			foreach(UIResultButtomScale button in buttons){
				TintSprites(disable, button);
			}
			foreach(UILabel buttonLabel in buttonLabels){
				TintLabels(disable, buttonLabel);
			}	
		}
		else{
			UIResultButtomScale button = buttons[index];
			TintSprites(disable, button);
			UILabel buttonLabel = buttonLabels[index];
			TintLabels(disable, buttonLabel);	
		}

	}

	/// <summary>
	/// Disabled labels are tinted grey at 0.33; enabled ones are reset to white.
	/// </summary>
	void TintLabels(bool disable, UILabel buttonLabel){
		if(disable){
			buttonLabel.color = new Color(0.33f,0.33f,0.33f);
		}else{
			buttonLabel.color = new Color(1f,1f,1f);
		}
	}

	/// <summary>
	/// Disabling also turns off the BoxCollider, so the button stops taking clicks. Every child is
	/// expected to carry a UISprite.
	/// </summary>
	void TintSprites(bool disable, UIResultButtomScale button){
		button.gameObject.GetComponent<BoxCollider>().enabled = !disable;
		int childrenCount = button.transform.childCount;
		for(int i=0;i<childrenCount;i++){
			Transform child = button.transform.GetChild(i);
			UISprite sprite = child.gameObject.GetComponent<UISprite>();
			if(disable){
				sprite.color = new Color(0.33f,0.33f,0.33f);
			}else{
				sprite.color = new Color(1f,1f,1f);
			}			
		}
	}
	/// <summary>
	/// Returns false with no side effects when input is locked, the gate lock is set, a video is
	/// playing, or, for Next only, a navigation has already started. Otherwise it unloads the game,
	/// stops all audio and restores the time scale before returning true.
	/// </summary>
	bool PlayLevelPreparation(bool nextButton)
	{
		if(LockInteraction.LockedInput())
		{
			return false;
		}

		if(lockControlsUntilAnimationReachsEnd)
		{
			return false;
		}

		if(navigationButtonClicked == true && nextButton)
		{
			return false;
		}

		if(isPlayingVideo)
		{
			return false;
		}

		GameCycle.UnloadGame();
		Spawner.Clean();

		SoundMusicManager.Stop();
		SoundFXManager.StopAll();

		Time.timeScale = 1.0f;

		return true;
	}

	void Retry()
	{
		if(!PlayLevelPreparation(false))
		{
			return;
		}
		CancelInvoke();
		chest.gema.SetActive(false);
		chest.enabled = false;

		if(GameManager.StageVictory)
		{
			// Only a victory calls SubtractIndexOnRetry before the stage reloads.
			UILevelSelection.SubtractIndexOnRetry();
		}

		// Subscribed before loading starts so that InitGame runs when loading ends. OnEndLoading
		// removes itself.
		GeneralResourceLoad.Instance.OnEndLoading += OnEndLoading;
		StartCoroutine(LoadStage());
	}

	void Next()
	{
		if(!PlayLevelPreparation(true))
		{
			return;
		}
		
		CancelInvoke();
		chest.gema.SetActive(false);
		chest.enabled = false;

		// On stage IDs divisible by 20 the video replaces the load. LevelToLoad is then
		// incremented in OnVideoFinish rather than here.
		if(GameManager.LevelManager.CurrentWave.ID % 20 == 0)
		{
			PlayVideo();
			return;
		}

		LoadingTurnOnOff.isFullscreenLoad = true;
		// Moves to the following level before LoadStage switches to the HUD.
		LevelParameter.LevelToLoad++;
		navigationButtonClicked = true;
		GeneralResourceLoad.Instance.OnEndLoading += OnEndLoading;
		StartCoroutine(LoadStage());
	}

	/// <summary>
	/// Input is unsubscribed so presses can't reach this screen during the video. The callback
	/// defaults to OnVideoFinish, and king stages go through the credits first.
	/// </summary>
	public void PlayVideo()
	{
		VisualSceneLoader.Instance.DestroyCurrentScene();
		Resources.UnloadUnusedAssets();

		isPlayingVideo = true;
		Debug.Log("PLAY VIDEO!!!!!!!!!!!!");

		if(RaltazoInput.useCursor){
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		}

		PlatformVideoController.Instance.endVideoCallback = OnVideoFinish;
		string movie = string.Empty;
		if(LevelManager.IsRobotStage)
		{
			movie = "castleFinish";
		}
		else if(LevelManager.IsUndeadStage)
		{
			movie = "swampFinish";
		}
		else if(LevelManager.IsKingStage)
		{
			movie = "forestFinish";
			PlatformVideoController.Instance.endVideoCallback = OnVideoFinishPlayCredits;
		}

		PlatformVideoController.Instance.PlayVideo(movie, UIResultsScreen.skipCutScene);

		// Hides this screen while the video plays.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A second score pass: it animates up to Score plus NoDmgBonus over 2 seconds and refills the
	/// stars counting the bonus.
	/// </summary>
	void AddFlawlessBonus() {
		if(skipped) {
			return;
		}
		scoreLabels.delay = 0.0f;
		scoreLabels.duration = 2.0f;
		scoreLabels.Animate(Localization.Localize("text_score"), GameManager.Score + GameManager.LevelManager.CurrentWave.NoDmgBonus, string.Empty);
		isAnimatingResults = false;
		for(int i = 0; i < newStarAnimations.Count; ++i)
		{
			newStarAnimations[i].Animate(StarPercentage(i,false), true);
		}
	}
	void OnVideoFinishPlayCredits()
	{
		UICredits.fromSettings = false;
		UICredits.OnCreditEnd += OnCreditsEnd;
		UIManager.ChangeToScreen("Credits");
	}
	
	/// <summary>
	/// Removes itself so that one credits run triggers one OnVideoFinish.
	/// </summary>
	void OnCreditsEnd()
	{
		UICredits.OnCreditEnd -= OnCreditsEnd;
		OnVideoFinish();
	}

	/// <summary>
	/// With the gate lock set, the gate screen opens. Otherwise a fullscreen load starts, the level
	/// index advances, and map selection opens once the visual scene reports it has loaded.
	/// </summary>
	void OnVideoFinish()
	{
		isPlayingVideo = false;
		if(lockControlsUntilAnimationReachsEnd)
		{
			ShowGate();
		}
		else
		{
			LoadingTurnOnOff.isFullscreenLoad = true;
			LoadingTurnOnOff.StartLoading();
			if(VisualSceneLoader.Instance != null)
			{
				VisualSceneLoader.Instance.OnVisualSceneLoaded += OnVisualSceneLoaded;
			}
			LevelParameter.LevelToLoad++;
		}
	}

	/// <summary>
	/// Removes itself so the handler fires once per load. The keyboard setting picks the "_K"
	/// screen variant.
	/// </summary>
	void OnVisualSceneLoaded()
	{
		if(VisualSceneLoader.Instance != null)
		{
			VisualSceneLoader.Instance.OnVisualSceneLoaded -= OnVisualSceneLoaded;
		}
		SoundMusicManager.Play("Menu_Music");
		LoadingTurnOnOff.isFullscreenLoad = true;
		if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
		{
			UIManager.ChangeToScreen("MapSelection_K");
		}
		else
		{
			UIManager.ChangeToScreen("MapSelection");
		}
	}

	/// <summary>
	/// Called as the score label callback or from SkipResults. After a defeat it enables 0 to 2,
	/// greys Next and highlights Retry in cursor mode. After a victory it enables and highlights
	/// Next. On a stage ID divisible by 20 the bulk enable is skipped, so 0 to 2 keep the grey set
	/// by SetResultImages.
	/// </summary>
	void OnEndAnimations()
	{
		skipButton.SetActive(false);
		skipEnable = false;
		isAnimatingResults = false;
		if(toGate){
			return;
		}
		if(!GameManager.StageVictory || GameManager.LevelManager.CurrentWave.ID % 20 != 0){
			DisableButtons(false);
		}

		if(!GameManager.StageVictory)
		{
			DisableButtons(true, 3);
			if(RaltazoInput.useCursor){
				index = 2;
				buttons[index].OnPress(true);
			}
		}
		else
		{
			//retry button only
			if(GameManager.LevelManager.CurrentWave.ID % 20 == 0){
				if(StarCount(false) < 3 || unlockedGem){
					DisableButtons(false, 3);
				}
			}
			index = 3;
			DisableButtons(false, 3);
			if(RaltazoInput.useCursor){
				buttons[index].OnPress(true);
			}
		}
	}

	/// <summary>
	/// Uses the same guards as PlayLevelPreparation except the video flag, then leaves for level
	/// selection.
	/// </summary>
	void LevelSelect()
	{
		if(LockInteraction.LockedInput())
		{
			return;
		}

		if(lockControlsUntilAnimationReachsEnd)
		{
			return;
		}

		if(navigationButtonClicked == true)
		{
			return;
		}

		CancelInvoke();

		chest.gema.SetActive(false);
		chest.enabled = false;

		GameCycle.UnloadGame();
		Spawner.Clean();

		Time.timeScale = 1.0f;

		LoadingTurnOnOff.isFullscreenLoad = true;
		if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
		{
			UIManager.ChangeToScreen("LevelSelection_K");
		}
		else
		{
			UIManager.ChangeToScreen("LevelSelection");
		}
		navigationButtonClicked = true;
	}

	void Workshop()
	{
		if(LockInteraction.LockedInput())
		{
			return;
		}

		if(lockControlsUntilAnimationReachsEnd)
		{
			return;
		}

		if(navigationButtonClicked == true)
		{
			return;
		}

		CancelInvoke();

		chest.gema.SetActive(false);
		chest.enabled = false;

		GameCycle.UnloadGame();
		Spawner.Clean();
		Time.timeScale = 1.0f;
		LoadingTurnOnOff.isFullscreenLoad = true;

		// With 10 or more gems it opens the workshop, which returns to level selection. Otherwise
		// it opens the near-gate results screen with the same back target.
		if(UINamespace.Workshop.Gems >= 10)
		{
			UIWorkshop.returnScreen = "LevelSelection";
			if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
			{
				UIWorkshop.returnScreen += "_K";
			}
			UIManager.ChangeToScreen("Workshop");
		}
		else
		{
			UIResultGateNear.backAction = "LevelSelection";
			if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
			{
				UIResultGateNear.backAction += "_K";
			}
			UIManager.ChangeToScreen("GameResultsGateNear");
		}
		PresentationManager.LoadKrinkles();
		navigationButtonClicked = true;
	}

	/// <summary>
	/// Jumps every animation to its final state with the flawless bonus included, then calls
	/// OnEndAnimations so the buttons come up at once.
	/// </summary>
	void SkipResults()
	{
		if(skipped) {
			return;
		}
		CancelInvoke();
		Debug.Log("sKIP RESULTS!!!!!!!!!!!!!");

		UIResultsScreen.skipCutScene = GameProgress.CurrentStageUnlocked >= GameManager.LevelManager.CurrentWave.ID;
		// For example, score 800 with a flawless bonus of 200 displays 1000.
		int score = GameManager.Score + (GameManager.FlawlessStage ? GameManager.LevelManager.CurrentWave.NoDmgBonus : 0);

		scoreLabels.SetLabel(Localization.Localize("text_score"), score, string.Empty);
		resultLabelAnimation.SetBool("Stop", true);
		OnEndAnimations();

		starsIncoming.Skip();
		for(int i = 0; i < newStarAnimations.Count; i++)
		{
			newStarAnimations[i].SetFill(StarPercentage(i, false));
		}

		if(!LevelManager.IsKingStage)
		{
			chest.Skip();
		}

		// The cheer plays now instead of waiting, and the flawless tween is frozen at full scale.
		if(GameManager.FlawlessStage) {
			CancelInvoke("playCheers");
			playCheers();
			flawlessAnimation.enabled = false;
			flawlessAnimation.gameObject.transform.localScale = Vector3.one;
		}
	
		skipped = true;
	}
	
	void OnEndLoading()
	{
		GeneralResourceLoad.Instance.OnEndLoading -= OnEndLoading;
		GameCycle.InitGame();
	}

	/// <summary>
	/// Unloads the game and locks input from the screen change, then waits for the end of the frame
	/// before switching to the HUD.
	/// </summary>
	private IEnumerator LoadStage()
	{
		GameCycle.UnloadGame();
		Spawner.Clean();

		LockInteraction.LockInputFromScreenChange = true;

		yield return new WaitForEndOfFrame();

		LoadingTurnOnOff.isFullscreenLoad = true;
		if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
		{
			UIManager.ChangeToScreen("HUD_K");
		}
		else
		{
			UIManager.ChangeToScreen("HUD");
		}
	}

	/// <summary>
	/// Never returns less than 1. With MinPoint2Star 500 and MinPoint3Star 1000, a score of 700
	/// gives 2. The default leaves the flawless bonus out.
	/// </summary>
	int StarCount(bool ignoreFlawless = true) {
		int stars = 1;

		Wave wave = GameManager.LevelManager.CurrentWave;
		int score = GameManager.Score;
		if(!ignoreFlawless && GameManager.FlawlessStage) {
			score += wave.NoDmgBonus;
		}
		if(score >= wave.MinPoint2Star) {
			stars = 2;
		}

		if(score >= wave.MinPoint3Star) {
			stars = 3;
		}
		return stars;
	}

	/// <summary>
	/// Stars below the earned count are full and stars above it are empty. The star at the earned
	/// count shows score over its threshold, capped at 1. Score 700 with 2 stars gives indexes 0
	/// and 1 at 1.0 and index 2 at 700 / 1000 = 0.7. Since StarCount is at least 1, index 0 always
	/// returns 1.0.
	/// </summary>
	float StarPercentage(int starIndex, bool ignoreFlawless = true) {
		float percentage = 0.0f;
		int stars = StarCount(ignoreFlawless);

		Wave wave = GameManager.LevelManager.CurrentWave;
		int score = GameManager.Score;
		if(!ignoreFlawless && GameManager.FlawlessStage) {
			score += wave.NoDmgBonus;
		}
		if(starIndex < stars) {
			return 1.0f;
		} else if(starIndex > stars) {
			return 0.0f;
		}

		if(starIndex == 0) {
			percentage = 1.0f;
		} else if(starIndex == 1) {
			percentage = (float)score / wave.MinPoint2Star;
		} else {
			percentage = (float)score / wave.MinPoint3Star;
		}
		if(percentage > 1.0f) {
			percentage = 1.0f;
		}
		return percentage;
	}

	/// <summary>
	/// The art is drawn from the opponent's side: a defeat shows the opponent's victory image plus
	/// wizardDefeat. On stage IDs divisible by 20, ID / 20 picks the opponent: 1 is robot, 2
	/// undead, anything else king, so 40 gives undead.
	/// </summary>
	void SetResultImages()
	{
		if(!GameManager.StageVictory)
		{
			if(GameManager.LevelManager.CurrentWave.ID % 20 == 0)
			{
				if(GameManager.LevelManager.CurrentWave.ID / 20 == 1 )
				{
					robotVictory.SetActive(true);
				}
				else if(GameManager.LevelManager.CurrentWave.ID / 20 == 2)
				{
					undeadVictory.SetActive(true);
				}
				else
				{
					kingVictory.SetActive(true);
				}
			}
			else
			{
				krinkleVictory.SetActive(true);
			}

			wizardDefeat.SetActive(true);
		} 
		else 
		{
			if(GameManager.LevelManager.CurrentWave.ID % 20 == 0)
			{
				if(GameManager.LevelManager.CurrentWave.ID / 20 == 1 )
				{
					robotDefeat.SetActive(true);
				}
				else if(GameManager.LevelManager.CurrentWave.ID / 20 == 2)
				{
					undeadDefeat.SetActive(true);
				}
				else
				{
					chest.DisableChest();
					kingDefeated.SetActive(true);
				}
				//only retry
				DisableButtons(true,0);
				DisableButtons(true,1);
				DisableButtons(true,2);
			}
			else
			{
				krinkleDefeat.SetActive(true);
			}

			wizardVictory.SetActive(true);
		}
	}

	/// <summary>
	/// Switches to the gate screen only while the lock is set, using a non-fullscreen load.
	/// </summary>
	void ShowGate()
	{
		isAnimatingResults = false;
		if(lockControlsUntilAnimationReachsEnd)
		{
			LoadingTurnOnOff.isFullscreenLoad = false;
			UIManager.ChangeToScreen("GameResultsGate");
		}
	}
}
