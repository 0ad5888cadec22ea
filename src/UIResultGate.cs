/*
 * Drives the results screen's three choices and the gem-gate reward. Open lights one gem per
 * collected workshop gem and animates the newest one. That gem calls back EndBrightGemAnimation,
 * which a second later opens the gate if all gems are in, and the gate's EndDoorOpenAnimation
 * leads to the Workshop screen. Buttons are picked by touch, or in cursor mode by arrows and Cross
 * through OnButtonPress. Each action tears the game down before changing screen or reloading
 * through LoadStage and OnEndLoading.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIResultGate : UIScreen 
{
    public Animator animator;
    public GameObject gate3d;
    public List<GameObject> Gemas = new List<GameObject>();
    public List<UIResultButtomScale> buttons;
    public List<UILabel> buttonLabels;
    private UIResultButtomScale currentButton;
    private Action [] actionArray;
    private int index;
    private bool disableButtons;
    private bool nextOnly;
    [ContextMenu("SetGems")]
    private void  SetGems(){
        int totalGems = UINamespace.Workshop.Gems;
        if(totalGems > Gemas.Count) totalGems = Gemas.Count;
        if(totalGems == Gemas.Count){ 
            DisableButtons(true, -1);
            disableButtons = true;
        }
        
        for(int i =0; i <  Gemas.Count; i++){
            if(i < totalGems){
                if(i == totalGems - 1){
                    Gemas[i].SendMessage("ActiveAnimated", this);
                }else{
                    Gemas[i].SendMessage("ActiveNormal");
                }
            }
        }
    }

    protected override void Awake() {
        base.Awake();

        // Indexed by each button's _id: 0 is level selection, 1 is retry and 2 is next.
        actionArray = new Action[] {
            Results_LevelSelection,
            Results_Retry,
            Results_Next,
        };

    }

    /// <summary>
    /// A first press selects the button and, without cursor mode, runs its action. Pressing the
    /// selected button again (Cross in cursor mode) runs ResetGame and then the action, and
    /// pressing another button unpresses the old one. buttonAction keeps the action from running
    /// twice in one call.
    /// </summary>
    public void UnpressSelectedButton(UIResultButtomScale pButton){
        bool buttonAction = false;
        if(currentButton != null){
            if(pButton._id != currentButton._id ){
                currentButton.Unpressed();
            }else{
                ResetGame();
                buttonAction = true;
                actionArray[pButton._id]();
            }
        }
        currentButton = pButton;
        if(!RaltazoInput.useCursor && !buttonAction){
            actionArray[currentButton._id]();
        }
    }

    public override void Open(){
        nextOnly = false;
        // Nothing is picked yet, and what an earlier opening greyed is usable again.
        currentButton = null;
        disableButtons = false;
        // Must come before SetGems, which may grey everything again.
        DisableButtons(false);
        base.Open();
        SetGems();

        // Victory on a wave whose ID divides by 20, such as 40, greys the first two buttons and
        // stops arrow movement.
        if(GameManager.LevelManager.CurrentWave.ID % 20 == 0 && GameManager.StageVictory){
            nextOnly = true;
            for(int i = 0; i < 2; i++){
                DisableButtons(true, i);
            }
        }

        // Cursor mode starts on buttons[2]. Close and ResetGame remove the input handler again.
        index = 2;
        if(RaltazoInput.useCursor){
            buttons[index].OnPress(true);
            RaltazoInput.Instance.OnButtonPress += OnButtonPress;
        }
    }


    public override void Close(){
        base.Close();
        if(RaltazoInput.useCursor){
            RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
        }
    }

    /// <summary>
    /// Input is locked and a frame passes before the full-screen loader starts. The caller has
    /// already subscribed OnEndLoading to start the game afterwards.
    /// </summary>
    private IEnumerator LoadStage()
    {
        gate3d.SetActive(false);
        GameCycle.UnloadGame();
        
        Spawner.Clean();
        SoundFXManager.StopAll();
        LockInteraction.LockInputFromScreenChange = true;

        yield return new WaitForEndOfFrame();

        LoadingTurnOnOff.isFullscreenLoad = true;
        // The stage's scene (gone after a boss's video) is loaded before the game starts.
        LoadingTurnOnOff.StartLoading();

        if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard){
            UIManager.ChangeToScreen("HUD_K", false);
        }else{
            UIManager.ChangeToScreen("HUD", false);   
        }
    }

    /// <summary>
    /// Reached through UIResultGate_AnimationListener. The Workshop is told to return to level
    /// selection, using the _K variant for keyboard play.
    /// </summary>
    public void EndDoorOpenAnimation(){
        Debug.Log("END ANIMATION!!!");
        LoadingTurnOnOff.isFullscreenLoad = false;
        UIWorkshop.returnScreen = "LevelSelection";

        if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard){
            UIWorkshop.returnScreen += "_K";   
        }

        UIManager.ChangeToScreen("Workshop", false);
    }

    /// <summary>
    /// Called by the newest gem once it brightens, and a second later checkIsToOpenGate runs.
    /// </summary>
    public void EndBrightGemAnimation(){
        SoundFXManager.Play("Workshop_Gem", false);
        Debug.Log("BRIGHT ANIMATION END!!!");
        
        Invoke("checkIsToOpenGate", 1.0f);
    }

    /// <summary>
    /// An index of −1 tints every button and label, and any other index tints one pair, so buttons
    /// and buttonLabels must match by position.
    /// </summary>
    private void DisableButtons(bool disable, int index = -1)
    {
        if (index < 0)
        {
            foreach (var button in buttons)
            {
                TintSprites(disable, button);
            }
            foreach (var buttonLabel in buttonLabels)
            {
                TintLabels(disable, buttonLabel);
            }
        }
        else
        {
            var button = buttons[index];
            TintSprites(disable, button);

            var buttonLabel = buttonLabels[index];
            TintLabels(disable, buttonLabel);
        }
    }

    private void TintLabels(bool disable, UILabel buttonLabel)
    {
        if (disable)
            buttonLabel.color = new Color(0.33f, 0.33f, 0.33f);
        else
            buttonLabel.color = new Color(1f, 1f, 1f);
    }

    private void TintSprites(bool disable, UIResultButtomScale button)
    {
        // With the collider off, a greyed button takes no touches. Every child is read for a
        // UISprite, so each child must carry one.
        button.gameObject.GetComponent<BoxCollider>().enabled = !disable;
        var count = button.transform.childCount;
        for (var i = 0; i < count; i++)
        {
            var child = button.transform.GetChild(i);
            var sprite = child.gameObject.GetComponent<UISprite>();

            if (disable)
                sprite.color = new Color(0.33f, 0.33f, 0.33f);
            else
                sprite.color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// disableButtons blocks every key, while nextOnly still lets Cross confirm but not move.
    /// Arrows wrap: right from 2 gives 0, and left from 0 gives −1 + 3 = 2.
    /// </summary>
    void OnButtonPress (RaltazoInput.Button button) {
        if (disableButtons)
            return;

        if (LockInteraction.LockedInput())
            return;

        if(button == RaltazoInput.Button.PS_Cross) {

            UnpressSelectedButton(currentButton);
        }

        if (nextOnly)
            return;

        if(button == RaltazoInput.Button.RightArrow || button == RaltazoInput.Button.RightArrowAxis1) {
            index++;
            index %= 3;
            buttons[index].OnPress(true);
        }
        if(button == RaltazoInput.Button.LeftArrow || button == RaltazoInput.Button.LeftArrowAxis1) {
            index--;
            if(index < 0) index+=3;
            buttons[index].OnPress(true);
        }
    }


    /// <summary>
    /// Opens the gate only with all gems collected, then deducts 9 from the spendable gems and
    /// saves.
    /// </summary>
    private void checkIsToOpenGate(){
        if(UINamespace.Workshop.Gems >= Gemas.Count){
            AchievementManager.EarnAchievement("workshop_unlocked");
            SoundFXManager.Play("Workshop_Door_Open", false);
            animator.SetTrigger("OpenGate");
            UINamespace.Workshop.AvailableGems -= 9;
            UINamespace.Workshop.Instance.Save();
        }
    }

    /// <summary>
    /// On victory LevelToLoad goes up by one before the reload; on a loss it is left as it is.
    /// </summary>
    private void Results_Next()
    {
        gate3d.SetActive(false);
        if (LockInteraction.LockedInput())
            return;

        if (GameManager.StageVictory)
        {
            LoadingTurnOnOff.isFullscreenLoad = true;
            LevelParameter.LevelToLoad++;
        }

        GeneralResourceLoad.Instance.OnEndLoading += OnEndLoading;
        StartCoroutine(LoadStage());
    }

    /// <summary>
    /// Follows the same reload path as Results_Next without advancing LevelToLoad. On victory,
    /// UILevelSelection.SubtractIndexOnRetry runs first.
    /// </summary>
    private void Results_Retry()
    {
        gate3d.SetActive(false);
        if (LockInteraction.LockedInput())
            return;

        if (GameManager.StageVictory)
            UILevelSelection.SubtractIndexOnRetry();

        GeneralResourceLoad.Instance.OnEndLoading += OnEndLoading;
        StartCoroutine(LoadStage());
    }

    private void OnEndLoading()
    {
        // Unsubscribing first makes this run once per load.
        GeneralResourceLoad.Instance.OnEndLoading -= OnEndLoading;
        GameCycle.InitGame();
    }

    private void Results_LevelSelection()
    {
        // The lock is checked before the gate is hidden, unlike the reload actions. Time scale
        // goes back to 1 for the menu.
        if (LockInteraction.LockedInput ())
            return;
        gate3d.SetActive(false);
        GameCycle.UnloadGame();
          
        Spawner.Clean();
        SoundFXManager.StopAll();

        Time.timeScale = 1f;

        LoadingTurnOnOff.isFullscreenLoad = true;

        if(SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard){
            UIManager.ChangeToScreen("LevelSelection_K", false);
        }else{
            UIManager.ChangeToScreen("LevelSelection", false);
        }
    }

    /// <summary>
    /// Stops the game, music and effects, restores the time scale, and drops the input handler so
    /// no press acts during the change.
    /// </summary>
    private void ResetGame()
    {
        GameCycle.UnloadGame();
        Spawner.Clean();
        SoundMusicManager.Stop();
        SoundFXManager.StopAll();
        Time.timeScale = 1f;
        
        if(RaltazoInput.useCursor){
            RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
        }
    }
}
