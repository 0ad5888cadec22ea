/*
 * Shows gem progress without animation: one gem lit per collected workshop gem, capped at the gems
 * on show, and every label set to the spendable gem count. Open subscribes to input and Close
 * unsubscribes. While the screen is open, Circle (unless input is locked) switches to the screen
 * named by the static backAction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIResultGateNear : UIScreen 
{
    public List<GameObject> Gemas = new List<GameObject>();
    public List<UILabel> totalGemLabels;
    public static string backAction;

    private void SetGems(){
        int totalGems = UINamespace.Workshop.Gems;
        if(totalGems > Gemas.Count) totalGems = Gemas.Count;

        for(int i =0; i <  Gemas.Count; i++){
            if(i < totalGems){
                Gemas[i].SendMessage("ActiveNormal");
            }
        }
    }

    public override void Open()
    {
        base.Open();
        SetGems();
        
        var availableGems = UINamespace.Workshop.AvailableGems;
        foreach (var label in totalGemLabels)
        {
            label.text = availableGems.ToString();
        }
        RaltazoInput.Instance.OnButtonPress += OnButtonPress;
    }

    void OnButtonPress (RaltazoInput.Button button)
    {
        if (LockInteraction.LockedInput())
            return;

        if(button == RaltazoInput.Button.PS_Circle)
            Back();
    }

    public override void Close()
    {
        base.Close();
        RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
    }

    private void Back()
    {
        LoadingTurnOnOff.isFullscreenLoad = true;
        UIManager.ChangeToScreen(backAction, false);
    }
}
