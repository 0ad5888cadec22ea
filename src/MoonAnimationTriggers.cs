/*
 * Forwards two animation events, received by method name, to the linked Moon component.
 */
using UnityEngine;

public class MoonAnimationTriggers : MonoBehaviour {

    public Moon moon;

   void MoonAnimation_Top_Trigger()
   {
        moon.MoonAnimation_Top_Trigger();
   }

    void MoonAnimation_End_Trigger()
    {
        moon.MoonAnimation_End_Trigger();
    }
}
