/*
 * Screen type with no behaviour of its own beyond UIScreen.
 */
using UnityEngine;

public class UICommingSoon : UIScreen { }
