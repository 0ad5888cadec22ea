using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects by id, played on a small pool of AudioSources (children of this object) with
/// the clips the scene lists. Continuous sounds loop until stopped. The volume comes from the
/// settings (save data) through SetVolume.
/// </summary>
public class SoundFXManager : MonoBehaviour
{
	[Serializable]
	public class Sound
	{
		public string id;
		public AudioClip clip;
		public float volume = 1f;
	}

	public List<Sound> sounds = new List<Sound>();

	/// <summary>How many effects can sound at once; the oldest gives way.</summary>
	public int voices = 8;

	static SoundFXManager instance;
	static float volume = 1f;

	readonly Dictionary<string, Sound> byId = new Dictionary<string, Sound>();
	readonly List<AudioSource> sources = new List<AudioSource>();
	readonly Dictionary<AudioSource, Sound> playingSound = new Dictionary<AudioSource, Sound>();
	readonly Dictionary<string, AudioSource> continuous = new Dictionary<string, AudioSource>();
	readonly HashSet<string> warned = new HashSet<string>();

	void Awake()
	{
		instance = this;
		foreach (Sound sound in sounds)
		{
			if (sound != null && !string.IsNullOrEmpty(sound.id))
				byId[sound.id] = sound;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>Plays the effect once, or looping until StopContinuous/StopAll when loop is set.</summary>
	public static void Play(string id, bool loop = false)
	{
		if (instance != null)
			instance.Begin(id, loop);
	}

	/// <summary>Plays the effect from its start, stopping it first where it already sounds.</summary>
	public static void RePlay(string id)
	{
		if (instance == null)
			return;
		instance.StopSound(id);
		instance.Begin(id, false);
	}

	/// <summary>Starts a looping effect, unless it already sounds.</summary>
	public static void PlayContinuous(string id)
	{
		if (instance == null)
			return;
		AudioSource source;
		if (instance.continuous.TryGetValue(id, out source) && source.isPlaying)
			return;
		instance.Begin(id, true);
	}

	public static void StopContinuous(string id)
	{
		if (instance == null)
			return;
		AudioSource source;
		if (!instance.continuous.TryGetValue(id, out source))
			return;
		instance.continuous.Remove(id);
		source.Stop();
	}

	public static void StopAll()
	{
		if (instance == null)
			return;
		foreach (AudioSource source in instance.sources)
			source.Stop();
		instance.continuous.Clear();
	}

	/// <summary>Effects volume, 0..1.</summary>
	public static void SetVolume(float value)
	{
		volume = Mathf.Clamp01(value);
		if (instance == null)
			return;
		foreach (KeyValuePair<AudioSource, Sound> pair in instance.playingSound)
			pair.Key.volume = volume * pair.Value.volume;
	}

	void Begin(string id, bool loop)
	{
		Sound sound;
		if (id == null || !byId.TryGetValue(id, out sound) || sound.clip == null)
		{
			if (warned.Add(id ?? ""))
				Debug.LogWarning("Unknown sound effect: " + id);
			return;
		}

		AudioSource source = FreeSource();
		source.clip = sound.clip;
		source.loop = loop;
		source.volume = volume * sound.volume;
		source.Play();
		playingSound[source] = sound;

		foreach (KeyValuePair<string, AudioSource> pair in new List<KeyValuePair<string, AudioSource>>(continuous))
		{
			if (pair.Value == source)
				continuous.Remove(pair.Key);
		}
		if (loop)
			continuous[id] = source;
	}

	void StopSound(string id)
	{
		foreach (KeyValuePair<AudioSource, Sound> pair in playingSound)
		{
			if (pair.Value.id == id)
				pair.Key.Stop();
		}
		continuous.Remove(id);
	}

	AudioSource FreeSource()
	{
		foreach (AudioSource source in sources)
		{
			if (!source.isPlaying)
			{
				sources.Remove(source);
				sources.Add(source);
				return source;
			}
		}

		if (sources.Count < Mathf.Max(1, voices))
		{
			GameObject voice = new GameObject("Voice " + sources.Count);
			voice.transform.parent = transform;
			AudioSource created = voice.AddComponent<AudioSource>();
			sources.Add(created);
			return created;
		}

		// All voices busy: the one used longest ago gives way, unless it loops.
		foreach (AudioSource source in sources)
		{
			if (!source.loop)
			{
				sources.Remove(source);
				sources.Add(source);
				return source;
			}
		}
		AudioSource oldest = sources[0];
		sources.RemoveAt(0);
		sources.Add(oldest);
		return oldest;
	}
}
