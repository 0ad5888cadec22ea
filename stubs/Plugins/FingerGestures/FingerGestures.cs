// Stand-in for the FingerGestures input plugin (not the plugin itself): the gesture types.

public class FingerGestures
{
	/// <summary>Direction of a swipe, by the dominant axis of its movement on screen (y up).</summary>
	public enum SwipeDirection { Right, Left, Up, Down }
}
