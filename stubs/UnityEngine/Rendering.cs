// Stand-in for the engine (UnityEngine): rendering state only (nothing is drawn), cameras,
// particle systems and audio sources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { ARGB32, BGRA32, RGBA32, RGB24 }
	public enum LightmapsMode { Single, Dual, Directional }

	public class Shader : Object
	{
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		/// <summary>
		/// This always returns a new shader with the given name; the engine returns null when no
		/// shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
		public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
		public static Color GetGlobalColor(string name) { object v; return globals.TryGetValue(name, out v) && v is Color c ? c : Color.clear; }
		public static float GetGlobalFloat(string name) { object v; return globals.TryGetValue(name, out v) && v is float f ? f : 0f; }
		public static Vector4 GetGlobalVector(string name) { object v; return globals.TryGetValue(name, out v) && v is Vector4 f ? f : new Vector4(0, 0, 0, 0); }

		internal static void Reset() { globals.Clear(); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Material(Shader shader) { name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<string, object> p in source.values) values[p.Key] = p.Value;
		}

		internal override Object CloneAsset() { return new Material(this); }

		T Get<T>(string key, T fallback) { object v; return values.TryGetValue(key, out v) && v is T t ? t : fallback; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { values["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { values["_MainTex_ST_scale"] = value; } }

		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public int width, height;

		/// <summary>
		/// The value is the instance id, not a real graphics pointer as in the engine, so native
		/// code must not dereference it.
		/// </summary>
		public IntPtr GetNativeTexturePtr() { return new IntPtr(GetInstanceID()); }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Nothing is uploaded here; in the engine, Apply sends the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Renderer : Component
	{
		internal bool enabledRaw = true;
		Material instance;

		public Material sharedMaterial;
		public bool enabled { get { return enabledRaw; } set { enabledRaw = value; } }

		/// <summary>As in the engine, the first read makes this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (instance == null) instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
				return instance;
			}
			set { instance = value; sharedMaterial = value; }
		}

		/// <summary>
		/// Only one material is held: the getter returns a one-element array and the setter keeps
		/// just the first element, where the engine keeps every submesh material.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		public Ray ViewportPointToRay(Vector3 p)
		{
			float aspect = (float)Screen.width / Screen.height;
			float nx = p.x * 2 - 1, ny = p.y * 2 - 1;
			if (orthographic)
				return new Ray(transform.TransformPoint(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0)), transform.forward);
			float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = new Vector3(nx * tan * aspect, ny * tan, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}

		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
	}

	public static class GL
	{
		/// <summary>
		/// Both overloads do nothing; the engine queues the event for the native plugin's callback
		/// on the render thread.
		/// </summary>
		public static void IssuePluginEvent(int eventID) { }
		public static void IssuePluginEvent(IntPtr callback, int eventID) { }
	}

	public class LightmapData
	{
		public Texture2D lightmapFar;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightmapsMode lightmapsMode = LightmapsMode.Single;
	}

	/// <summary>
	/// Particle state without drawing: while playing with emission on, particles are born at
	/// emissionRate per second and each lives startLifetime seconds.
	/// </summary>
	public class ParticleSystem : Component
	{
		readonly List<float> births = new List<float>();
		float emitCarry;
		bool playing;

		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float startLifetime = 1f;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float time;

		public bool isPlaying { get { return playing; } }
		public int particleCount { get { return births.Count; } }

		public bool IsAlive() { return playing || births.Count > 0; }

		public void Play() { if (!playing) { playing = true; time = 0; } }

		public void Stop() { playing = false; }

		public void Clear() { births.Clear(); }

		internal void OnActivated() { if (playOnAwake) Play(); }

		internal void Advance(float dt)
		{
			births.RemoveAll(b => Time.time - b >= startLifetime);
			if (!playing) return;
			time += dt;
			if (enableEmission)
			{
				emitCarry += emissionRate * dt;
				while (emitCarry >= 1f) { births.Add(Time.time); emitCarry -= 1f; }
			}
			if (!loop && time >= duration) playing = false;
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float position;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying { get { return playing; } }
		public float time { get { return position; } set { position = value; } }

		public void Play() { playing = true; position = 0; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; position = 0; }

		internal void Advance(float dt)
		{
			if (!playing) return;
			position += dt;
			float length = clip != null ? clip.length : 0f;
			if (position < length) return;
			if (loop && length > 0) position %= length;
			else { playing = false; position = 0; }
		}
	}
}
