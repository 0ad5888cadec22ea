/*
 * Controls one gem's look on the result gate. Enabling hides the mesh and both effects,
 * ActiveNormal just shows the mesh, and ActiveAnimated plays the spin and stores the gate. When
 * the spin ends, EndGemAnimation defers phase two with a zero-delay Invoke, which brightens the
 * gem, hides the spin and tells the gate.
 */
using UnityEngine;

public class UIResultGate_Gem : MonoBehaviour {

    public GameObject bright;
    public GameObject animation;

    private UIResultGate resultGate;

    void OnEnable(){
        if(bright != null) bright.SetActive(false);
        if(animation != null) animation.SetActive(false);
        
        GetComponent<Renderer>().enabled = false;
    }

    private void ActiveNormal(){
        GetComponent<Renderer>().enabled = true;
    }

    private void ActiveBright(){
        bright.SetActive(true);
        GetComponent<Renderer>().enabled = true;
        if(resultGate != null)
            resultGate.EndBrightGemAnimation();
        else
            Debug.Log(" [ERRPR!!!!!] ");
    }

    private void ActiveAnimated(UIResultGate resultGate){
        this.resultGate = resultGate;
        animation.SetActive(true);
    }
    
    public void EndGemAnimation(){
        Invoke("EndGemAnimationFase2", 0);
    }

    public void EndGemAnimationFase2(){
        ActiveBright();
        animation.SetActive(false);
    }
}
