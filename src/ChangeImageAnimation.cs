/*
 * Resets the played flag and sends "Reset" then "Play" with true to this object's components on
 * enable; FadeOut sends "Play" with false.
 */
using UnityEngine;

public class ChangeImageAnimation : MonoBehaviour
{
  bool played = false;
  public bool Played {
    get {
      return played;
    }
    set {
      played = value;
    }
  }

  private void OnEnable() {
    played = false;
    SendMessage("Reset", SendMessageOptions.RequireReceiver);
    SendMessage("Play", true, SendMessageOptions.RequireReceiver);
  }
  
  public void FadeOut()
  {
    SendMessage("Play", false, SendMessageOptions.RequireReceiver);
  }

}
