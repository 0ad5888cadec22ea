/*
 * Plays a movie file through the HardwareVideoPlayer plugin into a texture shown on this object's
 * UITexture, and plays any AudioSource alongside it. Awake creates the player, and Start runs only
 * if that succeeded: it builds the target texture and starts two coroutines. One waits a delay and
 * then starts playback, clocked by AudioSettings.dspTime; the other issues a plugin render event
 * at the end of each frame while m_issuePluginEvent is set. The finish handler only sets a flag,
 * which Update picks up to stop the frame events and run the hold-and-fade coroutine. OnDestroy
 * stops and cleans up playback that is still active before destroying the player.
 */
using UnityEngine;
using System.Collections;
using HardwareVideo;

public class ExampleVideoPlaybackWrapper : MonoBehaviour {

	ExampleVideoPlaybackWrapper() { }

	public GameObject controllerVideo;
	[HideInInspector]
	public string m_movieFileName;
	public float m_prePlaybackDelayTime;
	public float m_postPlaybackHoldTime;
	public float m_postPlaybackFadeTime = 1;
	public int m_movieWidth;
	public int m_movieHeight;

	bool m_issuePluginEvent = false;
	bool m_isPlaying = false;
	bool m_isPaused = false;
	bool m_playbackJustFinished = false;
	bool m_initialized = false;

	//_______________
	// Unity Methods

	void Awake() {			
		// Start and OnDestroy do nothing with the plugin when this returns false.
		m_initialized = HardwareVideoPlayer.Create(5, 0);
	}
	
	void Start() {
		if( m_initialized ) {
			if( SetupPlayback() ) {
				m_issuePluginEvent = true;
				StartCoroutine( "BeginPlaybackTimeDelayed" );
				StartCoroutine( "CallPluginAtEndOfFrames" );
			}
			else {
				Debug.Log( "Video playback setup failed. Common causes for this are corrupted/incorrectly encoded video or missing or misnamed file paths. See plugin error log for more detailed information." );
			}
		}
	}

	public void OnDestroy() {
		if( m_initialized )
		{
			if( m_isPlaying ) {
				m_issuePluginEvent = false;
				StopAllCoroutines();
				HardwareVideoPlayer.Stop();
				if( GetComponent<AudioSource>() ) {
					GetComponent<AudioSource>().Stop();
				}
				m_isPlaying = false;
				HardwareVideoPlayer.CleanupPlayback();
			}
			HardwareVideoPlayer.Destroy();
			
			Debug.Log( "Destroy" );
		}
	}

	//______________________________
	// Private Methods for Playback

	bool SetupPlayback() {
		
		//create texture
		Texture2D vidTex = new Texture2D(m_movieWidth, m_movieHeight, TextureFormat.BGRA32, false);
		vidTex.filterMode = FilterMode.Point;
		vidTex.Apply();

		// The material stays black until BeginPlaybackTimeDelayed turns it white as playback
		// begins.
		GetComponent<UITexture>().material.color = Color.black;
		GetComponent<UITexture>().material.mainTexture = vidTex;
		GetComponent<UITexture>().material.mainTextureScale = new Vector2(1.0f, 1.0f);

		string assetsLocation = "G:/Data/" + m_movieFileName;
		Debug.Log("AssetsLocation: " + assetsLocation);

		// Passes vidTex's native texture pointer to the plugin; a false result makes Start log the
		// setup failure and start no coroutines.
		return HardwareVideoPlayer.InitPlayback(assetsLocation, m_movieWidth, m_movieHeight, vidTex.GetNativeTexturePtr());
	}
	
	IEnumerator BeginPlaybackTimeDelayed() {
		yield return (new WaitForSeconds(m_prePlaybackDelayTime));
		
		// Subscribed when playback starts and removed in Update once it finishes, so the handler
		// is attached once per playback.
		HardwareVideoPlayer.OnPlaybackFinished += OnPlaybackFinish;
		HardwareVideoPlayer.Play( AudioSettings.dspTime );

		if( GetComponent<AudioSource>() ) {
			GetComponent<AudioSource>().Play();
		}

		GetComponent<UITexture>().material.color = Color.white;
		m_isPlaying = true;
	}

	void Update() {
		if( m_isPlaying ) {
			//request an update from the app's sound thread to clock
			HardwareVideoPlayer.Update( AudioSettings.dspTime );
		}

		// Fire1 toggles pause only while playing; resuming passes the current dspTime again.
		if( Input.GetButtonDown ("Fire1") && m_isPlaying ) {
			if( !m_isPaused ) {
				HardwareVideoPlayer.Pause ();
				if( GetComponent<AudioSource>() ) {
					GetComponent<AudioSource>().Pause();
				}
				m_isPaused = true;
			}
			else {
				HardwareVideoPlayer.Play( AudioSettings.dspTime );
				if( GetComponent<AudioSource>() ) {
					GetComponent<AudioSource>().Play();
				}
				m_isPaused = false;
			}
		}

		if( m_playbackJustFinished ) {
			m_issuePluginEvent = false;
			m_isPlaying = false;
			m_playbackJustFinished = false;
			HardwareVideoPlayer.OnPlaybackFinished -= OnPlaybackFinish;
			StartCoroutine( "EndPlaybackAndFadeOut" );
		}
	}

	/// <summary>
	/// Unlike the Fire1 toggle, this does not check m_isPlaying and never resumes.
	/// </summary>
	public void Pause() {
		if( !m_isPaused ) {
			HardwareVideoPlayer.Pause ();
			if( GetComponent<AudioSource>() ) {
				GetComponent<AudioSource>().Pause();
			}
			m_isPaused = true;
		}
	}


	IEnumerator CallPluginAtEndOfFrames() {
		// The loop exits on the first pass after Update clears m_issuePluginEvent; OnDestroy
		// clears it and also stops all coroutines.
		while( m_issuePluginEvent ) {
			yield return (new WaitForEndOfFrame());
			GL.IssuePluginEvent(1337);
		}
	}
	
	IEnumerator EndPlaybackAndFadeOut() {
		controllerVideo.GetComponent<PlatformVideoController>().Stop();

		//stop the app's video sound
		if( GetComponent<AudioSource>() ) {
			GetComponent<AudioSource>().Stop();
		}
		HardwareVideoPlayer.CleanupPlayback();

		//hold on last frame for a bit
		yield return (new WaitForSeconds( m_postPlaybackHoldTime ));

		//fade out
		float startTime = Time.time;
		float t = 0;
		while( t < 1.0f ) {
			// t is elapsed time over the fade time, clamped to 0..1; with a fade time of 1 and 0.5
			// seconds elapsed, the color is halfway from white to black.
			t = Mathf.Clamp( ( Time.time - startTime ) / m_postPlaybackFadeTime, 0.0f, 1.0f );
			GetComponent<UITexture>().material.color = Color.Lerp( Color.white, Color.black, t );
			yield return null;
		}
	}

	void OnPlaybackFinish() {
		m_playbackJustFinished = true;
	}
}
