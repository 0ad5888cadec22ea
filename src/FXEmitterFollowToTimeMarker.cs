/*
 * Ties this component's lifetime to an FXEmitterFollowToTime: it removes itself when that emitter
 * raises OnDestroy, or at once when given null.
 */
using UnityEngine;

public class FXEmitterFollowToTimeMarker : FXInstance {

    public FXEmitterFollowToTime fXEmitterFollowToTime;

    public void SetEmitterToFollowUp (FXEmitterFollowToTime fXEmitterFollowToTimep){
        fXEmitterFollowToTime = fXEmitterFollowToTimep;
        if (fXEmitterFollowToTime == null){
            OnDestroy();
        }else{
            fXEmitterFollowToTime.OnDestroy += OnDestroy;
        }
    }

    private void OnDestroy(){
        if (fXEmitterFollowToTime != null){
            // Unsubscribes before removing itself, so the emitter keeps no handler for it.
            fXEmitterFollowToTime.OnDestroy -= OnDestroy;;
        }
        Destroy(this);
    }
}
