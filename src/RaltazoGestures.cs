using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Front-touch gestures cast the spells on the ground point under the finger (CurveComponent):
/// - tap: the selected power-up if one is selected, otherwise an energy bolt; a tap on a pick-up
///   only picks it;
/// - finger held still for HoldTime: the crown of ice;
/// - swipe up or down the screen (along the field): the wave of air, from the swipe's start to its end;
/// - swipe left or right (across the field): a fire wall or a mud strip between the ends. If only
///   one of the two can be cast now (unlocked, not locked by a tutorial, not eclipsed by the moon)
///   that one is laid; otherwise a swipe to the right lays fire and a swipe to the left lays mud.
/// One spell per touch. Nothing is cast outside play, while paused, while input is locked or while
/// the pointer is over a UI widget. Under LockAllSpells only the spells whose own lock is off are
/// cast; the spells check their own locks, mana and moon block themselves.
/// </summary>
public static class RaltazoGestures
{
	/// <summary>Seconds a finger must stay still to cast the crown of ice.</summary>
	public static float HoldTime = 0.5f;

	/// <summary>Screen length given to a swipe whose end was not tracked, as a fraction of the screen height.</summary>
	public static float DefaultSwipeLength = 0.2f;

	/// <summary>Shortest swipe, in world units, that lays a spell.</summary>
	public static float MinSwipeLength = 0.25f;

	class Finger
	{
		public Vector2 start;
		public Vector2 last;
		public bool spent;
		public bool locked;
	}

	static readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	public static void Down(int finger, Vector2 pos)
	{
		Finger f = new Finger();
		f.start = pos;
		f.last = pos;
		// A press that began in a menu, while paused or while input is locked is no cast at its release.
		f.spent = !GameCycle.playing || GameCycle.paused || LockInteraction.LockedInput();
		f.locked = LockInteraction.LockAllSpells;
		fingers[finger] = f;
	}

	public static void Up(int finger, Vector2 pos)
	{
		fingers.Remove(finger);
	}

	public static void MoveBegin(int finger, Vector2 pos)
	{
		Track(finger, pos);
	}

	public static void Move(int finger, Vector2 pos)
	{
		Track(finger, pos);
	}

	public static void Tap(int finger, Vector2 pos)
	{
		Finger f = Get(finger);
		if (f != null && f.spent)
		{
			return;
		}
		if (CastTap(pos) && f != null)
		{
			f.spent = true;
		}
	}

	/// <summary>pos is where the swipe began; its end is the finger's last tracked position.</summary>
	public static void Swipe(int finger, Vector2 pos, FingerGestures.SwipeDirection direction)
	{
		Finger f = Get(finger);
		if (f != null && f.spent)
		{
			return;
		}
		Vector2 to = f != null ? f.last : pos;
		if ((to - pos).sqrMagnitude < 1f)
		{
			to = pos + Unit(direction) * (DefaultSwipeLength * Screen.height);
		}
		if (CastSwipe(pos, to, direction) && f != null)
		{
			f.spent = true;
		}
	}

	public static void Stationary(int finger, Vector2 pos, float elapsed)
	{
		Hold(finger, pos, elapsed);
	}

	/// <summary>A hold that reached HoldTime without its cast (e.g. ended on that very frame) casts now.</summary>
	public static void StationaryEnd(int finger, Vector2 pos, float elapsed)
	{
		Hold(finger, pos, elapsed);
	}

	static void Hold(int finger, Vector2 pos, float elapsed)
	{
		if (elapsed < HoldTime)
		{
			return;
		}
		Finger f = Get(finger);
		if (f != null && f.spent)
		{
			return;
		}
		if (CastHold(pos) && f != null)
		{
			f.spent = true;
		}
	}

	static void Track(int finger, Vector2 pos)
	{
		Finger f = Get(finger);
		if (f != null)
		{
			f.last = pos;
		}
	}

	/// <summary>Forgets every finger; a new scene's input hub calls it.</summary>
	internal static void ResetFingers()
	{
		fingers.Clear();
	}

	static Finger Get(int finger)
	{
		Finger f;
		if (!fingers.TryGetValue(finger, out f))
		{
			return null;
		}
		// A press that began with the spells locked and has freed them (a lesson's bubble closed) casts nothing.
		f.spent |= f.locked && !LockInteraction.LockAllSpells;
		return f;
	}

	// ---- casting, shared with the pointer layer (RaltazoPSMoveGestures) ----

	/// <summary>Each Cast* returns true when a spell or power-up was asked to cast (it may still refuse).</summary>
	internal static bool CastTap(Vector2 screenPos)
	{
		Vector3 point;
		if (!CanCast() || OnPickUp(screenPos) || !CurveComponent.GetCollisionPoint(screenPos, out point))
		{
			return false;
		}
		PowerUp powerUp = SkillManager.SelectedPowerUp;
		if (powerUp != null)
		{
			if (LockInteraction.LockAllPowerups)
			{
				return false;
			}
			powerUp.Cast(point, false);
			return true;
		}
		if (LockInteraction.LockedSpell(Element.Energy))
		{
			return false;
		}
		SkillManager.EnergyBolt.Cast(point, false);
		return true;
	}

	internal static bool CastHold(Vector2 screenPos)
	{
		Vector3 point;
		if (!CanCast() || !CurveComponent.GetCollisionPoint(screenPos, out point))
		{
			return false;
		}
		return CastIce(point);
	}

	internal static bool CastIce(Vector3 worldPoint)
	{
		if (!CanCast() || LockInteraction.LockedSpell(Element.Water))
		{
			return false;
		}
		SkillManager.CrownOfIce.Cast(worldPoint);
		return true;
	}

	internal static bool CastSwipe(Vector2 fromScreen, Vector2 toScreen, FingerGestures.SwipeDirection direction)
	{
		Vector3 from, to;
		if (!CanCast()
			|| !CurveComponent.GetCollisionPoint(fromScreen, out from)
			|| !CurveComponent.GetCollisionPoint(toScreen, out to)
			|| (to - from).magnitude < MinSwipeLength)
		{
			return false;
		}

		switch (direction)
		{
			case FingerGestures.SwipeDirection.Up:
			case FingerGestures.SwipeDirection.Down:
				if (LockInteraction.LockedSpell(Element.Air))
				{
					return false;
				}
				SkillManager.WaveOfAir.Cast(from, to);
				return true;

			case FingerGestures.SwipeDirection.Left:
			case FingerGestures.SwipeDirection.Right:
				Element wall = WallElement(direction);
				if (LockInteraction.LockedSpell(wall))
				{
					return false;
				}
				if (wall == Element.Fire)
				{
					SkillManager.FireWall.Cast(from, to);
				}
				else
				{
					SkillManager.Mud.Cast(from, to);
				}
				return true;
		}
		return false;
	}

	/// <summary>Direction of a screen movement by its dominant axis.</summary>
	internal static FingerGestures.SwipeDirection DirectionOf(Vector2 delta)
	{
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
		{
			return delta.x >= 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.Left;
		}
		return delta.y >= 0f ? FingerGestures.SwipeDirection.Up : FingerGestures.SwipeDirection.Down;
	}

	static Vector2 Unit(FingerGestures.SwipeDirection direction)
	{
		switch (direction)
		{
			case FingerGestures.SwipeDirection.Right: return new Vector2(1f, 0f);
			case FingerGestures.SwipeDirection.Left: return new Vector2(-1f, 0f);
			case FingerGestures.SwipeDirection.Up: return new Vector2(0f, 1f);
			case FingerGestures.SwipeDirection.Down: return new Vector2(0f, -1f);
		}
		return Vector2.zero;
	}

	static Element WallElement(FingerGestures.SwipeDirection direction)
	{
		bool fire = Usable(Element.Fire);
		bool mud = Usable(Element.Earth);
		if (fire != mud)
		{
			return fire ? Element.Fire : Element.Earth;
		}
		return direction == FingerGestures.SwipeDirection.Left ? Element.Earth : Element.Fire;
	}

	static bool Usable(Element element)
	{
		if (!SkillManager.HasSpell(element))
		{
			return false;
		}
		Spell spell = element == Element.Fire ? (Spell)SkillManager.FireWall : SkillManager.Mud;
		return spell != null && !spell.disabledByMoon;
	}

	/// <summary>True when the screen point is on a pick-up that is out (SkillManager.PickUps): that tap picks it.</summary>
	static bool OnPickUp(Vector2 screenPos)
	{
		Camera cam = CurveComponent.GameplayCamera;
		if (cam == null)
		{
			return false;
		}
		Ray ray = cam.ScreenPointToRay(screenPos);
		foreach (PickPowerUp pickUp in SkillManager.PickUps)
		{
			Collider c = pickUp.GetComponent<Collider>();
			RaycastHit hit;
			if (c != null && c.Raycast(ray, out hit, Mathf.Infinity))
			{
				return true;
			}
		}
		return false;
	}

	static bool CanCast()
	{
		return GameCycle.playing
			&& !GameCycle.paused
			&& !LockInteraction.LockedInput()
			&& !RaltazoInput.Instance.OnBossPresentation
			&& UICamera.hoveredObject == null
			&& SkillManager.Instance != null;
	}
}
