using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The music: one looping track at a time, by id, from the tracks the scene lists, at the
/// settings' music volume.
/// </summary>
public class SoundMusicManager : MonoBehaviour
{
	[Serializable]
	public class Track
	{
		public string id;
		public AudioClip clip;
	}

	public static SoundMusicManager Instance;

	public List<Track> tracks = new List<Track>();

	/// <summary>Played when the scene starts (none when empty).</summary>
	public string startMusic = "";

	/// <summary>Id of the track playing (empty when none).</summary>
	public string activeMusic = "";

	static float volume = 1f;

	AudioSource source;

	void Awake()
	{
		Instance = this;
		source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
		source.loop = true;
		source.volume = volume;
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(startMusic) && string.IsNullOrEmpty(activeMusic))
			Play(startMusic);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>Plays the track (it goes on if it already plays).</summary>
	public static void Play(string id)
	{
		if (Instance == null)
			return;
		Instance.PlayTrack(id);
	}

	public static void Stop()
	{
		if (Instance == null || Instance.source == null)
			return;
		if (!string.IsNullOrEmpty(Instance.activeMusic))
			Debug.Log("Music stopped");
		Instance.source.Stop();
		Instance.activeMusic = string.Empty;
	}

	/// <summary>Music volume, 0..1.</summary>
	public static void SetVolume(float value)
	{
		volume = Mathf.Clamp01(value);
		if (Instance != null && Instance.source != null)
			Instance.source.volume = volume;
	}

	void PlayTrack(string id)
	{
		if (id == activeMusic && source.isPlaying)
			return;

		Track track = tracks.Find(t => t != null && t.id == id);
		if (track == null || track.clip == null)
		{
			Debug.LogWarning("Unknown music: " + id);
			return;
		}

		source.Stop();
		source.clip = track.clip;
		source.loop = true;
		source.volume = volume;
		source.Play();
		activeMusic = id;
		Debug.Log("Music: " + id);
	}
}
