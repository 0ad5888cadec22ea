/// <summary>
/// Whether a video is playing; set by PlatformVideoController from PlayVideo until Stop.
/// </summary>
public static class VideoController
{
	public static bool IsPlaying { get; internal set; }
}
