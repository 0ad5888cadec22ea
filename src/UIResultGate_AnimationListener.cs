/*
 * Forwards the door and gem animation-end callbacks to the result screen and the gem controller.
 */
using UnityEngine;

public class UIResultGate_AnimationListener : MonoBehaviour {

    public UIResultGate resultGate;
    public UIResultGate_Gem gemController;

    private void EndDoorOpenAnimation(){
        resultGate.EndDoorOpenAnimation();
    }

    private void EndSpinGemAnimation(){
        gemController.EndGemAnimation();
    }

}
