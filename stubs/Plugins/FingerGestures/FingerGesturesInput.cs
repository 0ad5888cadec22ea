// Stand-in for the FingerGestures input plugin (not the plugin itself): turns the touches, or the
// left mouse button when no finger is on the screen (finger 0), into the gesture messages the plugin
// sends to the scripts on its own object, and OnTap to the object under a tapping finger.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messages, each to every script on this object that has a method of that name and arguments:
/// OnDown(int finger, Vector2 pos) at the press; OnFingerMoveBegin(int, Vector2) once the finger has
/// moved more than moveThreshold from where it went down, then OnFingerMove(int, Vector2) whenever
/// it moves; OnFingerStationary(int, Vector2, float elapsed) every frame once it has stayed within
/// moveThreshold for stationaryDelay (elapsed counts from when it came to rest) and
/// OnFingerStationaryEnd(int, Vector2, float elapsed) when it moves off or lifts; at the release
/// OnTap(int, Vector2) for a short press that barely moved, or OnSwipe(int, Vector2 start,
/// SwipeDirection, float velocity) after a fast enough move, then OnUp(int, Vector2, float held).
/// </summary>
public class FingerGesturesInput : MonoBehaviour
{
	public float moveThreshold = 5f;
	public float stationaryDelay = 0.15f;
	public float tapMaxDuration = 0.3f;
	public float tapMaxDistance = 15f;
	public float swipeMinDistance = 40f;
	/// <summary>Pixels per second, measured from the moment the finger started moving.</summary>
	public float swipeMinVelocity = 200f;
	/// <summary>The layers whose colliders can be tapped (the plugin's raycaster mask).</summary>
	public int selectionLayers = Physics.DefaultRaycastLayers;

	class Finger
	{
		public Vector2 start, pos, stillPoint;
		public float downTime, moveTime, stillTime;
		public bool moving, stationary;
	}

	readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	void OnDisable()
	{
		fingers.Clear();
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		HashSet<int> down = new HashSet<int>();
		Touch[] touches = Input.touches;
		bool mouse = touches.Length == 0;

		foreach (Touch t in touches)
		{
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				if (fingers.ContainsKey(t.fingerId)) Release(t.fingerId, t.position, now);
				continue;
			}
			down.Add(t.fingerId);
			Hold(t.fingerId, t.position, now);
		}
		if (mouse && Input.GetMouseButton(0))
		{
			down.Add(0);
			Hold(0, Input.mousePosition, now);
		}

		foreach (int id in new List<int>(fingers.Keys))
		{
			if (!down.Contains(id)) Release(id, mouse ? (Vector2)Input.mousePosition : fingers[id].pos, now);
		}
	}

	void Hold(int id, Vector2 pos, float now)
	{
		Finger f;
		if (!fingers.TryGetValue(id, out f))
		{
			f = new Finger { start = pos, pos = pos, stillPoint = pos, downTime = now, stillTime = now };
			fingers[id] = f;
			Send("OnDown", id, pos);
			return;
		}
		MoveTo(id, f, pos, now);

		if ((pos - f.stillPoint).magnitude > moveThreshold)
		{
			if (f.stationary)
			{
				f.stationary = false;
				Send("OnFingerStationaryEnd", id, pos, now - f.stillTime);
			}
			f.stillPoint = pos;
			f.stillTime = now;
		}
		else if (now - f.stillTime >= stationaryDelay)
		{
			f.stationary = true;
			Send("OnFingerStationary", id, pos, now - f.stillTime);
		}
	}

	void MoveTo(int id, Finger f, Vector2 pos, float now)
	{
		if (pos == f.pos) return;
		f.pos = pos;
		if (!f.moving && (pos - f.start).magnitude > moveThreshold)
		{
			f.moving = true;
			f.moveTime = now;
			Send("OnFingerMoveBegin", id, pos);
		}
		if (f.moving) Send("OnFingerMove", id, pos);
	}

	void Release(int id, Vector2 pos, float now)
	{
		Finger f = fingers[id];
		fingers.Remove(id);
		MoveTo(id, f, pos, now);
		if (f.stationary) Send("OnFingerStationaryEnd", id, pos, now - f.stillTime);

		float held = now - f.downTime;
		Vector2 delta = pos - f.start;
		float distance = delta.magnitude;
		float velocity = f.moving ? distance / Mathf.Max(now - f.moveTime, 1e-3f) : 0f;
		if (held <= tapMaxDuration && distance <= tapMaxDistance)
		{
			// The plugin also tells the object under the finger (its raycast selection) it was tapped.
			GameObject selection = Selection(pos);
			if (selection != null) selection.SendMessage("OnTap", SendMessageOptions.DontRequireReceiver);
			Send("OnTap", id, pos);
		}
		else if (distance >= swipeMinDistance && velocity >= swipeMinVelocity)
		{
			Send("OnSwipe", id, f.start, Direction(delta), velocity);
		}
		Send("OnUp", id, pos, held);
	}

	/// <summary>The nearest collider under the screen point, seen from the main camera.</summary>
	GameObject Selection(Vector2 pos)
	{
		foreach (Camera cam in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
		{
			RaycastHit hit;
			if (cam.CompareTag("MainCamera") && Physics.Raycast(cam.ScreenPointToRay(pos), out hit, Mathf.Infinity, selectionLayers)) return hit.collider.gameObject;
		}
		return null;
	}

	static FingerGestures.SwipeDirection Direction(Vector2 delta)
	{
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
			return delta.x >= 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.Left;
		return delta.y >= 0f ? FingerGestures.SwipeDirection.Up : FingerGestures.SwipeDirection.Down;
	}

	/// <summary>SendMessage with several arguments, to every script on this object that takes them.</summary>
	void Send(string message, params object[] args)
	{
		Engine.SendMessageTo(gameObject, message, args);
	}
}
