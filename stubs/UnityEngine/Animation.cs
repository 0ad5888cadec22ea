// Stand-in for the engine (UnityEngine): animation time and state without poses. Clips are asset
// data: the host gives each Animation the clips (name, length, wrap mode) that the scripts play.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) { return r != null; }
	}

	public class Motion : Object { }

	/// <summary>A call that a clip makes at a time of its play (asset data, given by the host).</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Motion
	{
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Default;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent e) { events.Add(e); }

		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState : TrackedReference
	{
		internal bool playing;

		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly Queue<string> queued = new Queue<string>();
		bool autoPlayed;

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		/// <summary>Host side: the clips that this object's animation asset holds.</summary>
		public List<AnimationClip> clips = new List<AnimationClip>();

		void EnsureStates()
		{
			foreach (AnimationClip c in clips)
				if (c != null && states.Find(s => s.name == c.name) == null)
					states.Add(new AnimationState { clip = c, name = c.name, wrapMode = c.wrapMode });
		}

		public void AddClip(AnimationClip c, string newName)
		{
			c.name = newName;
			clips.Add(c);
			EnsureStates();
		}

		public AnimationState this[string name]
		{
			get { EnsureStates(); return states.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return states.Exists(s => s.playing); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			// Every other state stops and drops to weight 0, whatever PlayMode is passed, and
			// states have no layers. In Unity, StopSameLayer stops only the states on the same
			// layer.
			foreach (AnimationState o in states) if (o != s) { o.playing = false; o.enabled = false; o.weight = 0; }
			queued.Clear();
			if (!s.playing) s.time = 0;
			s.playing = s.enabled = true;
			s.weight = 1;
			return true;
		}

		/// <summary>
		/// Neither overload fades and fadeLength is ignored. The state starts at once at full
		/// weight and the others stop at once, while Unity blends the weights over fadeLength (0.3
		/// seconds by default).
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }

		public AnimationState CrossFadeQueued(string name) { return CrossFadeQueued(name, 0.3f); }

		/// <summary>
		/// The state returned is the one already held under that name, where Unity returns a new
		/// queued copy of it. The fade length is ignored, and a queued name starts only when a Once
		/// clip ends in Advance.
		/// </summary>
		public AnimationState CrossFadeQueued(string name, float fadeLength)
		{
			if (!isPlaying) { Play(name); }
			else queued.Enqueue(name);
			return this[name];
		}

		public void Stop()
		{
			foreach (AnimationState s in states) { s.playing = s.enabled = false; s.time = 0; }
			queued.Clear();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.playing = s.enabled = false; s.time = 0; }
		}

		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.time = 0;
		}

		/// <summary>
		/// Does nothing, since no poses exist here. Unity applies the current state of every clip
		/// to the object's transforms.
		/// </summary>
		public void Sample() { }

		WrapMode ModeOf(AnimationState s)
		{
			WrapMode m = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
			return m == WrapMode.Default ? WrapMode.Once : m;
		}

		internal void Advance(float dt)
		{
			EnsureStates();
			if (!isPlaying && playAutomatically && clip != null && !autoPlayed)
			{
				autoPlayed = true;
				Play(clip.name);
			}
			bool ended = false;
			foreach (AnimationState s in new List<AnimationState>(states))
			{
				if (!s.playing) continue;
				float before = s.time;
				s.time += dt * s.speed;
				WrapMode m = ModeOf(s);
				FireEvents(s, before, m == WrapMode.Once ? Mathf.Min(s.time, s.length) : s.time);
				if (!s.playing || destroyed) continue;
				if ((m == WrapMode.Once) && s.time >= s.length)
				{
					s.playing = s.enabled = false;
					s.time = 0;
					ended = true;
				}
			}
			if (ended && !isPlaying && queued.Count > 0) Play(queued.Dequeue());
		}

		/// <summary>Sends the clip's events whose time falls in (from, to], loops included.</summary>
		void FireEvents(AnimationState s, float from, float to)
		{
			if (s.clip.events.Count == 0 || to <= from || s.length <= 0) return;
			foreach (AnimationEvent e in new List<AnimationEvent>(s.clip.events))
			{
				float first = e.time + Mathf.Floor((from - e.time) / s.length + 1) * s.length;
				if (first > from && first <= to && s.playing && !destroyed) Engine.SendAnimationEvent(gameObject, e);
			}
		}

		public IEnumerator GetEnumerator() { EnsureStates(); return new List<AnimationState>(states).GetEnumerator(); }
	}

	public struct AnimatorStateInfo
	{
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	/// <summary>Keeps its parameters; state lengths are asset data and read as one second.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public float speed = 1f;

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }

		/// <summary>
		/// The layer index is ignored and normalizedTime stays 0 whatever the parameters are, so a
		/// script waiting for it to pass 1 never sees it.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = 1f }; }
	}
}
