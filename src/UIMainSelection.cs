/*
 * Main selection screen that relays its Play and Help actions to subscribers through events; with
 * no subscriber, nothing fires.
 */
using System;

using UnityEngine;

public class UIMainSelection : UIScreen
{
    public event Action OnPlay;
    void Play()
    {
        if ( OnPlay != null )
            OnPlay();
    }

    public event Action OnHelp;
    void Help()
    {
        if ( OnHelp != null )
            OnHelp();
    }
}
