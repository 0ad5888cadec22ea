// Stand-in for the console's hardware video decoder plugin (namespace HardwareVideo): a timed playback.
// Nothing is decoded or drawn; a started video ends once PlaybackSeconds of the caller's audio
// clock have passed while playing.
using System;

namespace HardwareVideo
{
	/// <summary>Called by the decoder when the video has played to its end.</summary>
	public delegate void OnPlaybackFinishDelegate();

	/// <summary>The decoder state shared by both plugin interfaces: one video at a time, on a clock.</summary>
	internal sealed class PlaybackClock
	{
		bool created, loaded, playing, finished;
		double startClock, playedBefore, lastClock;

		public bool Create() { created = true; return true; }

		public void Destroy() { created = loaded = playing = false; }

		public bool Load(string path)
		{
			if (!created || string.IsNullOrEmpty(path)) return false;
			loaded = true;
			playing = finished = false;
			playedBefore = 0;
			return true;
		}

		public void Unload() { loaded = playing = false; }

		public void Play(double clock)
		{
			if (!loaded || finished || playing) return;
			playing = true;
			startClock = lastClock = clock;
		}

		public void Pause()
		{
			if (!playing) return;
			playedBefore += lastClock - startClock;
			playing = false;
		}

		public void Stop()
		{
			playing = false;
			playedBefore = 0;
		}

		/// <summary>True once, on the update where the played time reaches the video's length.</summary>
		public bool Update(double clock)
		{
			if (!playing) return false;
			lastClock = clock;
			if (playedBefore + (clock - startClock) < HardwareVideoPlayer.PlaybackSeconds) return false;
			playing = false;
			finished = true;
			return true;
		}
	}

	/// <summary>The decoder's managed wrapper interface.</summary>
	public static class HardwareVideoPlayer
	{
		static readonly PlaybackClock clock = new PlaybackClock();

		/// <summary>Length of every video, in seconds of the clock passed to Play/Update.</summary>
		public static double PlaybackSeconds = 3.0;

		public static event Action OnPlaybackFinished;

		public static bool Create(int threads, int flags) { return clock.Create(); }

		public static void Destroy() { clock.Destroy(); }

		public static bool InitPlayback(string path, int width, int height, IntPtr texture) { return clock.Load(path); }

		public static void CleanupPlayback() { clock.Unload(); }

		public static void Play(double dspTime) { clock.Play(dspTime); }

		public static void Pause() { clock.Pause(); }

		public static void Stop() { clock.Stop(); }

		public static void Update(double dspTime)
		{
			if (clock.Update(dspTime) && OnPlaybackFinished != null) OnPlaybackFinished();
		}
	}

	/// <summary>The decoder's native (P/Invoke) interface: 0 means success.</summary>
	public static class HardwareVideoPlugin
	{
		static readonly PlaybackClock clock = new PlaybackClock();
		static OnPlaybackFinishDelegate finishCallback;

		public static int Video_Initialize(int threads, int flags) { return clock.Create() ? 0 : 1; }

		public static void Video_Shutdown()
		{
			clock.Destroy();
			finishCallback = null;
		}

		public static int Video_PlaybackInit(string path, int width, int height, IntPtr texture) { return clock.Load(path) ? 0 : 1; }

		public static void Video_SetPlaybackFinishCallback(OnPlaybackFinishDelegate callback) { finishCallback = callback; }

		public static void Video_PlaybackPlay(double dspTime) { clock.Play(dspTime); }

		public static void Video_PlaybackUpdate(double dspTime)
		{
			if (clock.Update(dspTime) && finishCallback != null) finishCallback();
		}

		public static void Video_PlaybackStop() { clock.Stop(); }

		public static void Video_PlaybackShutdown() { clock.Unload(); }
	}
}
