// Stand-in for the engine (UnityEngine): the frame loop and script lifecycle. Engine is the small
// driver that the host and the tests use (Step, Reset); nothing in the game calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Plugins")]

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<Component> components = new List<Component>();
		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		/// <summary>Where Debug writes its lines; the console unless a test sets another.</summary>
		public static TextWriter Log = Console.Out;

		/// <summary>Exceptions thrown by scripts that the loop caught and logged, as the engine does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		static GameObject prefabRoot;

		/// <summary>
		/// A new object kept as a prefab asset: it lies under an inactive root, so its scripts do not
		/// run, while Instantiate makes active copies of it.
		/// </summary>
		public static GameObject NewPrefab(string name)
		{
			if (!prefabRoot)
			{
				prefabRoot = new GameObject("(prefabs)");
				prefabRoot.SetActive(false);
			}
			GameObject go = new GameObject(name);
			go.transform.parent = prefabRoot.transform;
			return go;
		}

		/// <summary>Clears every object, timer and input state: a fresh, empty scene.</summary>
		public static void Reset()
		{
			// Destroyed as the engine unloads a scene, so the scripts' OnDisable and OnDestroy run.
			foreach (GameObject go in new List<GameObject>(gameObjects))
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			foreach (Component c in new List<Component>(components)) c.destroyed = true;
			prefabRoot = null;
			components.Clear();
			gameObjects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			timedDestroy.Clear();
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			Shader.Reset();
			Physics.Reset();
			Resources.Reset();
			Application.Reset();
			Log = Console.Out;
		}

		/// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			for (int i = timedDestroy.Count - 1; i >= 0; i--)
				if (timedDestroy[i].Value <= Time.time) { pendingDestroy.Add(timedDestroy[i].Key); timedDestroy.RemoveAt(i); }

			foreach (Component c in Snapshot())
			{
				if (c is MonoBehaviour mb && !c.destroyed && c.enabledState && !c.started)
				{
					c.started = true;
					object r = Call(mb, "Start", null);
					if (r is IEnumerator e) StartCoroutine(mb, e, null);
				}
			}
			// FixedUpdate runs exactly once per Step, and physics moves by that frame's deltaTime.
			// Unity runs FixedUpdate zero or more times per frame, each time on the fixed
			// timestep.
			RunPhase("FixedUpdate");
			Physics.Step(Time.deltaTime);
			ResumeCoroutines(typeof(WaitForFixedUpdate));
			RunPhase("Update");
			ResumeCoroutines(null);
			RunInvokes();
			RunPhase("LateUpdate");
			// Animations advance here, after LateUpdate, so their animation events also fire after
			// LateUpdate. In Unity the animation update comes between Update and LateUpdate.
			foreach (Component c in Snapshot())
			{
				if (c.destroyed || !c.enabledState) continue;
				if (c is Animation a) a.Advance(Time.deltaTime);
				else if (c is ParticleSystem ps) ps.Advance(Time.deltaTime);
				else if (c is AudioSource au) au.Advance(Time.deltaTime);
			}
			ResumeCoroutines(typeof(WaitForEndOfFrame));
			FlushDestroy();
			Input.EndFrame();
		}

		/// <summary>Steps frames of dt until the given number of seconds of game time has passed.</summary>
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end - 1e-4f) Step(dt);
		}

		static List<Component> Snapshot() { return new List<Component>(components); }

		static void RunPhase(string method)
		{
			foreach (Component c in Snapshot())
				if (c is MonoBehaviour mb && !c.destroyed && c.enabledState && c.started) Call(mb, method, null);
		}

		internal static void Register(Object o)
		{
			if (o is Component c) components.Add(c);
			else if (o is GameObject go) gameObjects.Add(go);
		}

		internal static IEnumerable<Object> LiveObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in gameObjects) if (!go.destroyed && go.activeInHierarchy) yield return go;
				yield break;
			}
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) yield return c;
		}

		// ---- lifecycle ----

		internal static void Activate(Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Call(c, "Awake", null);
			}
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			bool enabled = !(c is Behaviour b) || b.enabledRaw;
			if (enabled && !c.enabledState)
			{
				c.enabledState = true;
				if (c is MonoBehaviour) Call(c, "OnEnable", null);
				else if (c is ParticleSystem ps) ps.OnActivated();
			}
		}

		internal static void Disable(Component c)
		{
			if (!c.enabledState) return;
			c.enabledState = false;
			if (c is MonoBehaviour) Call(c, "OnDisable", null);
		}

		internal static void ActivateTree(Transform t)
		{
			if (t.destroyed || !t.gameObject.activeInHierarchy) return;
			foreach (Component c in new List<Component>(t.gameObject.components)) Activate(c);
			foreach (Transform child in new List<Transform>(t.children))
				if (child.parent == t) ActivateTree(child);
		}

		internal static void DeactivateTree(Transform t)
		{
			foreach (Component c in new List<Component>(t.gameObject.components)) Deactivate(c);
			foreach (Transform child in new List<Transform>(t.children)) DeactivateTree(child);
		}

		/// <summary>OnDisable, then its coroutines stop.</summary>
		static void Deactivate(Component c)
		{
			Disable(c);
			if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t <= 0) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }
			else timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void FlushDestroy()
		{
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) DeactivateTree(go.transform);
				DestroyTree(go);
				go.transform.SetParentRaw(null);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				Deactivate(c);
				Destroyed(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in new List<Transform>(go.transform.children)) DestroyTree(child.gameObject);
			foreach (Component c in new List<Component>(go.components)) Destroyed(c);
			go.destroyed = true;
			gameObjects.Remove(go);
		}

		/// <summary>OnDestroy if it was awoken; then it is destroyed and out of the frame loop.</summary>
		static void Destroyed(Component c)
		{
			if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null);
			c.destroyed = true;
			components.Remove(c);
		}

		// ---- messages ----

		/// <summary>
		/// The named method taking args (by count and type; null fits any reference type), searched from
		/// the most derived class; with one argument a method without parameters also answers.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			string[] argTypes = new string[args.Length];
			for (int i = 0; i < args.Length; i++) argTypes[i] = args[i] == null ? "" : args[i].GetType().FullName;
			string key = type.FullName + ":" + name + ":" + args.Length + ":" + string.Join(",", argTypes);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == args.Length && Fits(ps, args)) { found = m; break; }
					if (ps.Length == 0 && args.Length == 1 && found == null) found = m;
				}
			}
			methodCache[key] = found;
			return found;
		}

		static bool Fits(ParameterInfo[] ps, object[] args)
		{
			for (int i = 0; i < ps.Length; i++)
				if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}

		/// <summary>Calls a script method by name, whatever its visibility; exceptions are logged.</summary>
		internal static object Call(Component target, string name, object arg)
		{
			object[] args = { arg };
			MethodInfo m = FindMethod(target.GetType(), name, args);
			if (m == null) return null;
			return Invoke(target, m, args);
		}

		/// <summary>Calls m with args, or with none if it takes none.</summary>
		static object Invoke(Component target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Exceptions.Add(e.InnerException);
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}

		internal static bool SendMessageTo(GameObject go, string name, object arg)
		{
			return SendMessageTo(go, name, new[] { arg });
		}

		/// <summary>The message to every live script on go that has a method taking args.</summary>
		internal static bool SendMessageTo(GameObject go, string name, object[] args)
		{
			bool received = false;
			foreach (Component c in new List<Component>(go.components))
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), name, args);
				if (m == null) continue;
				received = true;
				Invoke(c, m, args);
			}
			return received;
		}

		/// <summary>An animation event: the named method.</summary>
		internal static void SendAnimationEvent(GameObject go, AnimationEvent e)
		{
			bool received = false;
			foreach (Component c in new List<Component>(go.components))
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					// Only a method without parameters answers an animation event. Unity also
					// calls a method that takes one float, int, string or object argument, filled
					// from the event's parameters.
					MethodInfo m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == e.functionName && x.GetParameters().Length == 0);
					if (m == null) continue;
					received = true;
					Invoke(c, m, new object[0]);
					break;
				}
			}
			if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on " + go.name + " has no receiver!");
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in new List<InvokeEntry>(invokes))
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.due > Time.time) continue;
				invokes.Remove(i);
				Call(i.owner, i.method, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && match(co)) co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Exceptions.Add(e);
					Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
					more = false;
					co.stack.Clear();
				}
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object current = top.Current;
				co.waitingOn = current;
				co.resumeFrame = Time.frameCount + 1;
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (current is Coroutine child && child.done) continue;
				if (current is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
				return;
			}
			coroutines.Remove(co);
		}

		static void ResumeCoroutines(Type phase)
		{
			foreach (Coroutine co in new List<Coroutine>(coroutines))
			{
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
				object w = co.waitingOn;
				bool ready;
				if (phase != null) ready = w != null && w.GetType() == phase;
				else if (w is WaitForSeconds) ready = Time.time >= co.resumeTime && Time.frameCount >= co.resumeFrame;
				else if (w is Coroutine child) ready = child.done;
				else ready = !(w is WaitForEndOfFrame || w is WaitForFixedUpdate) && Time.frameCount >= co.resumeFrame;
				if (ready) Advance(co);
			}
		}
	}
}
