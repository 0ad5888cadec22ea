using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads resources by path for the game (screens, stage resources, tutorial markers...). A request
/// is answered on a later frame than it was made; when every pending request is in, OnEndLoading
/// is raised. Loaded resources are kept until released as many times as they were loaded.
/// </summary>
public class GeneralResourceLoad : MonoBehaviour
{
	public static GeneralResourceLoad Instance;

	/// <summary>Raised once every pending load is in.</summary>
	public event Action OnEndLoading;

	class Request
	{
		public string path;
		public Action<string, UnityEngine.Object> onLoaded;
		public bool keepLoaded;
		public bool resourceless;
		public int frame;
	}

	class Loaded
	{
		public UnityEngine.Object asset;
		public int users;
		public bool keep;
	}

	readonly List<Request> pending = new List<Request>();
	readonly Dictionary<string, Loaded> loaded = new Dictionary<string, Loaded>();

	/// <summary>Loads asked for that have not started yet (a scene waiting for the screens): the loading does not end while any is held.</summary>
	internal int held;

	/// <summary>True while requests are pending (a loading is under way).</summary>
	internal bool IsLoading
	{
		get { return pending.Count > 0; }
	}

	/// <summary>True while resources (not only resourceless loads) are pending.</summary>
	internal bool IsLoadingResources
	{
		get { return pending.Exists(r => !r.resourceless); }
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Loads the resource at path and calls onLoaded(path, resource) on a later frame. With
	/// keepLoaded the resource stays loaded even after its last release.
	/// </summary>
	public void LoadResource(string path, Action<string, UnityEngine.Object> onLoaded, bool keepLoaded = false)
	{
		pending.Add(new Request { path = path, onLoaded = onLoaded, keepLoaded = keepLoaded, frame = Time.frameCount });
	}

	/// <summary>
	/// A load that brings no resource (a scene already built, a screen already in the scene): it
	/// counts as pending until a later frame, like a resource request.
	/// </summary>
	internal void AddPendingLoad(string what)
	{
		pending.Add(new Request { path = what, resourceless = true, frame = Time.frameCount });
	}

	/// <summary>One user of the resource is done with it; after the last one it is unloaded.</summary>
	public void ReleaseResource(string path)
	{
		Loaded entry;
		if (path == null || !loaded.TryGetValue(path, out entry))
			return;

		entry.users--;
		if (entry.users > 0 || entry.keep)
			return;

		loaded.Remove(path);
		Resources.UnloadUnusedAssets();
	}

	void Update()
	{
		if (pending.Count == 0)
			return;

		foreach (Request request in new List<Request>(pending))
		{
			if (request.frame >= Time.frameCount)
				continue;
			pending.Remove(request);
			if (!request.resourceless)
				Deliver(request);
		}

		if (pending.Count > 0 || held > 0)
			return;

		if (OnEndLoading != null)
			OnEndLoading();
	}

	void Deliver(Request request)
	{
		Loaded entry;
		if (!loaded.TryGetValue(request.path, out entry))
		{
			UnityEngine.Object asset = string.IsNullOrEmpty(request.path) ? null : Resources.Load(request.path);
			if (asset == null)
			{
				Debug.LogWarning("Resource not found: " + request.path);
				return;
			}
			entry = new Loaded { asset = asset };
			loaded[request.path] = entry;
		}

		entry.users++;
		entry.keep |= request.keepLoaded;
		if (request.onLoaded != null)
			request.onLoaded(request.path, entry.asset);
	}
}
