/*
 * Plays a movie through a native video plugin into a texture shown by a UITexture, with an
 * optional audio clip chosen by name. Awake initializes the plugin and builds a name-to-clip
 * lookup. Start prepares the texture and playback, then starts a delayed-play coroutine and an
 * end-of-frame loop that signals native plugins. Update advances playback by the audio DSP clock.
 * Once the static finish callback raises a flag, Update stops video, audio and plugin playback. A
 * static instance reference, set in the constructor, lets that callback reach this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HardwareVideo;

/// <summary>
/// This class' video playback interface is PInvoked to access a native plugin.
/// Because this class implements MonoBehaviour and is PInvoked, it will require extra work to support being moved between platforms.
/// </summary>
public class ExampleVideoPlaybackPInvoke : MonoBehaviour
{
    #region Public Members
    public GameObject controllerVideo;
	[System.Serializable]
	public class AudioInformation{
		public string name;
		public AudioClip audioClip;
	}

	public List<AudioInformation> m_listAudioClips;
	public AudioSource m_audioSource;
	[HideInInspector]
	public string m_currentAudioName;
	[HideInInspector]
	public string m_movieFileName;
    public float m_prePlaybackDelayTime = 0.0f;
    public float m_postPlaybackHoldTime = 0.0f;
    public float m_postPlaybackFadeTime = 1.0f;
    
    public int m_movieWidth;
    public int m_movieHeight;
    #endregion // Public Members

    /// <summary>
    /// Holding the delegate in a static field keeps it reachable for the garbage collector while
    /// native code holds it; a later instance overwrites both statics.
    /// </summary>
    ExampleVideoPlaybackPInvoke()
    {
        gOnPlaybackFinish = OnPlaybackFinish;
        gSelf = this;
    }

    #region Video Playback and Native Plugin Interface


    public void Awake()
    {
        // A zero return means success; otherwise m_initialized stays false and Start and OnDestroy
        // skip all plugin calls.
        if (HardwareVideoPlugin.Video_Initialize(5, 0) == 0)
        {
            m_initialized = true;
        }
		m_audiosDictionary = new Dictionary<string, AudioClip>();
		// Dictionary.Add throws on a repeated key, so every entry in m_listAudioClips needs a
		// distinct name.
		foreach (AudioInformation ai in m_listAudioClips)
		{
			m_audiosDictionary.Add(ai.name, ai.audioClip);
		}
    }

    public void Start()
    {
        if (m_initialized == true)
        {
            if (SetupPlayback() == true)
            {
                // The end-of-frame loop runs only while this flag is true.
                m_issuePluginEvent = true;
                StartCoroutine("BeginPlaybackTimeDelayed");
                StartCoroutine("CallPluginAtEndOfFrames");
            }
            else
            {
                Debug.Log("Video playback setup failed. Common causes for this are corrupted/incorrectly encoded video or missing or misnamed file paths. See plugin error log for more detailed information.");
            }
        }
    }


    public void OnDestroy()
    {
        if (m_initialized == true)
        {
            // Playback set up but still in its pre-playback delay is shut down too.
            if (m_isPlaying == true || m_issuePluginEvent == true)
            {
                m_issuePluginEvent = false;
                StopAllCoroutines();
                HardwareVideoPlugin.Video_PlaybackStop();
                m_audioSource.GetComponent<AudioSource>().Stop();
                m_isPlaying = false;
                HardwareVideoPlugin.Video_PlaybackShutdown();
            }

            // Plugin shutdown runs whenever Awake initialized the plugin, even if no movie was
            // ever set up.
            HardwareVideoPlugin.Video_Shutdown();
        }
    }

    #endregion // Video Playback and Native Plugin Interface

    #region Video Playback Sample

    bool SetupPlayback()
    {
        // The plugin writes frames into this texture through its native pointer; the black
        // material color hides it until playback starts.
        Texture2D tex = new Texture2D(m_movieWidth, m_movieHeight, TextureFormat.ARGB32, false);
        tex.filterMode = FilterMode.Point;
        tex.Apply();
        GetComponent<UITexture>().material.color = Color.black;
        GetComponent<UITexture>().material.mainTexture = tex;
        GetComponent<UITexture>().material.mainTextureScale = new Vector2(1.0f, 1.0f);

        // The file is looked up under a fixed directory prefix, and a zero return from init counts
        // as success.
        string path = "G:/Data/" + m_movieFileName;

        return (HardwareVideoPlugin.Video_PlaybackInit(path, m_movieWidth, m_movieHeight, tex.GetNativeTexturePtr()) == 0);
    }

    IEnumerator BeginPlaybackTimeDelayed()
    {
        yield return new WaitForSeconds(m_prePlaybackDelayTime);
		HardwareVideoPlugin.Video_SetPlaybackFinishCallback(gOnPlaybackFinish);
        // Playback starts on the audio DSP clock, the same clock Update passes each frame.
        HardwareVideoPlugin.Video_PlaybackPlay(AudioSettings.dspTime);

		// When m_currentAudioName has no entry, the video plays without audio.
		if(m_audiosDictionary.ContainsKey(m_currentAudioName)){
        	m_audioSource.GetComponent<AudioSource>().clip = m_audiosDictionary[m_currentAudioName];
        	m_audioSource.GetComponent<AudioSource>().Play();
		}

        GetComponent<UITexture>().material.color = Color.white;
        m_isPlaying = true;
    }

    void Update()
    {
        if (m_isPlaying == true)
        {
            HardwareVideoPlugin.Video_PlaybackUpdate(AudioSettings.dspTime);
        }
        // Teardown for a finished movie runs here, because the static callback only sets this
        // flag.
        if (m_playbackJustFinished == true)
        {
	        m_issuePluginEvent = false;
	        m_isPlaying = false;
			m_playbackJustFinished = false;
			controllerVideo.GetComponent<PlatformVideoController>().Stop();
			m_audioSource.GetComponent<AudioSource>().Stop();
			HardwareVideoPlugin.Video_PlaybackShutdown();
		}
    }


    /// <summary>
    /// The attribute lets native code call this static method under ahead-of-time compilation; it
    /// reaches the instance only through gSelf.
    /// </summary>
    [UnityAOT.MonoPInvokeCallback(typeof(HardwareVideo.OnPlaybackFinishDelegate))]
    public static void OnPlaybackFinish()
    {
        Debug.Log("OnPlaybackFinish");
		gSelf.m_playbackJustFinished = true;
    }


    IEnumerator CallPluginAtEndOfFrames()
    {
        while (m_issuePluginEvent)
        {
            // Wait until all frame rendering is done
            yield return new WaitForEndOfFrame();

            // Sends this fixed event id to native plugins once per frame after rendering.
            GL.IssuePluginEvent(1337);
        }
    }

    /// <summary>
    /// Stops video and audio, waits m_postPlaybackHoldTime, then fades the material from white to
    /// black.
    /// </summary>
    IEnumerator EndPlaybackAndFadeOut()
    {
		controllerVideo.GetComponent<PlatformVideoController>().Stop();
		m_audioSource.GetComponent<AudioSource>().Stop();
        HardwareVideoPlugin.Video_PlaybackShutdown();
        yield return new WaitForSeconds(m_postPlaybackHoldTime);
        float startTime = Time.time;
        float t = 0.0f;
        while (t < 1.0f)
        {
            // With a fade time of 2 s, one second in gives t = 0.5 and a mid grey; clamping lands
            // t on exactly 1, which ends the loop.
            t = Mathf.Clamp((Time.time - startTime) / m_postPlaybackFadeTime, 0.0f, 1.0f);
            GetComponent<UITexture>().material.color = Color.Lerp(Color.white, Color.black, t);
            yield return null;
        }
    }
    #endregion // Video Playback Sample

    #region Video Playback Members
    bool m_issuePluginEvent = false;
    bool m_isPlaying = false;
    bool m_isPaused = false;
	/// <summary>
	/// Set by the native callback, then read and cleared by Update.
	/// </summary>
	bool m_playbackJustFinished = false;
	bool m_initialized = false;
	Dictionary<string, AudioClip> m_audiosDictionary = new Dictionary<string, AudioClip>();
	static HardwareVideo.OnPlaybackFinishDelegate gOnPlaybackFinish;
	static ExampleVideoPlaybackPInvoke gSelf;
    #endregion // Video Playback Members
}
