using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the game's videos. Each PlayVideo makes a live copy of the video object (which carries
/// the playback behaviour, ExampleVideoPlaybackWrapper or ExampleVideoPlaybackPInvoke, and the
/// VideoRenderer), gives it the movie before its Start, shows the subtitles of the video on the
/// subtitle labels at their times, lets the player skip when allowed, and at the end (Stop)
/// removes the copy and calls endVideoCallback.
/// </summary>
public class PlatformVideoController : MonoBehaviour
{
	public static PlatformVideoController Instance;

	/// <summary>Called once when the video ends or is skipped.</summary>
	public Action endVideoCallback;

	/// <summary>Labels that show the subtitle lines (SubtitleLoader fills them in).</summary>
	public List<UILabel> subtitleLabel = new List<UILabel>();

	/// <summary>Whether the playing video may be skipped.</summary>
	public bool canSkip;

	/// <summary>The video object, kept as a template (inactive in the scene, or a prefab).</summary>
	public GameObject videoObject;

	/// <summary>The movie file of a video is its name plus this extension.</summary>
	public string movieExtension = ".mp4";

	/// <summary>Subtitles of a video: a text resource at this folder plus the video's name.</summary>
	public string subtitleFolder = "Subtitles/";

	struct SubtitleLine
	{
		public float time;
		public string text;
	}

	GameObject playingObject;
	int startFrame;
	float elapsed;
	readonly List<SubtitleLine> subtitles = new List<SubtitleLine>();
	int nextSubtitle;
	bool inputHooked;

	void Awake()
	{
		Instance = this;
		VideoController.IsPlaying = false;
	}

	void OnDestroy()
	{
		UnhookInput();
		if (Instance == this)
		{
			Instance = null;
			VideoController.IsPlaying = false;
		}
	}

	/// <summary>Plays the named video; canSkip lets the player end it early.</summary>
	public void PlayVideo(string name, bool canSkip)
	{
		if (VideoController.IsPlaying)
			RemoveVideo(EndPlayback());

		this.canSkip = canSkip;
		VideoController.IsPlaying = true;
		startFrame = Time.frameCount;
		elapsed = 0f;
		LoadSubtitles(name);
		Debug.Log("Video " + name + (canSkip ? " (can skip)" : ""));

		if (videoObject == null)
		{
			Debug.LogWarning("No video object to play " + name);
			Stop();
			return;
		}

		// The copy is made inactive, so its scripts wake only once it has its movie.
		bool templateActive = videoObject.activeSelf;
		videoObject.SetActive(false);
		playingObject = (GameObject)Instantiate(videoObject);
		videoObject.SetActive(templateActive);
		playingObject.name = videoObject.name;
		Transform parent = videoObject.transform.parent;
		if (parent == null || !parent.gameObject.activeInHierarchy)
			parent = transform;
		playingObject.transform.parent = parent;
		playingObject.transform.localPosition = videoObject.transform.localPosition;
		playingObject.transform.localRotation = videoObject.transform.localRotation;
		playingObject.transform.localScale = videoObject.transform.localScale;

		bool hasPlayer = false;
		foreach (ExampleVideoPlaybackWrapper player in playingObject.GetComponentsInChildren<ExampleVideoPlaybackWrapper>(true))
		{
			player.m_movieFileName = name + movieExtension;
			player.controllerVideo = gameObject;
			hasPlayer = true;
		}
		foreach (ExampleVideoPlaybackPInvoke player in playingObject.GetComponentsInChildren<ExampleVideoPlaybackPInvoke>(true))
		{
			player.m_movieFileName = name + movieExtension;
			player.m_currentAudioName = name;
			player.controllerVideo = gameObject;
			hasPlayer = true;
		}
		if (!hasPlayer)
		{
			Debug.LogWarning("The video object has no video player: " + name + " ends at once");
			Destroy(playingObject);
			playingObject = null;
			Stop();
			return;
		}

		HookInput();
		playingObject.SetActive(true);
	}

	/// <summary>Ends the video (its end or a skip): calls endVideoCallback and removes the video.</summary>
	public void Stop()
	{
		if (!VideoController.IsPlaying)
			return;

		GameObject video = EndPlayback();
		Debug.Log("Video ended");

		// The callback runs first, so what follows the video (e.g. a loading) is under way when
		// the video object turns off and gives the screen back.
		Action callback = endVideoCallback;
		endVideoCallback = null;
		if (callback != null)
			callback();

		RemoveVideo(video);
	}

	GameObject EndPlayback()
	{
		VideoController.IsPlaying = false;
		UnhookInput();
		subtitles.Clear();
		ShowSubtitle(string.Empty);

		GameObject video = playingObject;
		playingObject = null;
		return video;
	}

	static void RemoveVideo(GameObject video)
	{
		if (video == null)
			return;
		video.SetActive(false);
		Destroy(video);
	}

	void Update()
	{
		if (!VideoController.IsPlaying)
			return;

		elapsed += Time.unscaledDeltaTime;
		while (nextSubtitle < subtitles.Count && subtitles[nextSubtitle].time <= elapsed)
		{
			ShowSubtitle(subtitles[nextSubtitle].text);
			nextSubtitle++;
		}

		if (canSkip && Time.frameCount > startFrame
			&& (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
		{
			Skip();
		}
	}

	void OnButtonPress(RaltazoInput.Button button)
	{
		if (!VideoController.IsPlaying || !canSkip || Time.frameCount <= startFrame)
			return;
		if (button == RaltazoInput.Button.Start || button == RaltazoInput.Button.PS_Cross)
			Skip();
	}

	void Skip()
	{
		Debug.Log("Video skipped");
		Stop();
	}

	void HookInput()
	{
		if (inputHooked || RaltazoInput.Instance == null)
			return;
		RaltazoInput.Instance.OnButtonPress += OnButtonPress;
		inputHooked = true;
	}

	void UnhookInput()
	{
		if (!inputHooked)
			return;
		if (RaltazoInput.Instance != null)
			RaltazoInput.Instance.OnButtonPress -= OnButtonPress;
		inputHooked = false;
	}

	/// <summary>
	/// Subtitle resource: one line per subtitle, "seconds|text" (the time from the video's start
	/// at which the text shows, until the next line; an empty text clears). Blank lines and lines
	/// starting with # are skipped.
	/// </summary>
	void LoadSubtitles(string name)
	{
		subtitles.Clear();
		nextSubtitle = 0;
		ShowSubtitle(string.Empty);

		TextAsset asset = Resources.Load(subtitleFolder + name) as TextAsset;
		if (asset == null)
			return;

		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.Trim('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			int bar = line.IndexOf('|');
			float time;
			if (bar < 0 || !float.TryParse(line.Substring(0, bar).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out time))
			{
				Debug.LogWarning("Subtitle line skipped in " + name + ": " + line);
				continue;
			}
			subtitles.Add(new SubtitleLine { time = time, text = line.Substring(bar + 1).Replace("\\n", "\n") });
		}
		subtitles.Sort((a, b) => a.time.CompareTo(b.time));
	}

	void ShowSubtitle(string text)
	{
		foreach (UILabel label in subtitleLabel)
		{
			if (label != null)
				label.text = text;
		}
	}
}
