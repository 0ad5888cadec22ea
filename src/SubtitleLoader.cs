/*
 * Swaps the video controller's subtitle labels for this object's two labels when it loads, then
 * removes this component.
 */
using UnityEngine;

public class SubtitleLoader : MonoBehaviour 
{
	public UILabel label1;
	public UILabel label2;
		
    void Awake()
	{
		PlatformVideoController.Instance.subtitleLabel.Clear();
		PlatformVideoController.Instance.subtitleLabel.Add(label1);
		PlatformVideoController.Instance.subtitleLabel.Add(label2);
		
		Destroy(this);
	}
}
