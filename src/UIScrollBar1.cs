using UnityEngine;

/// <summary>
/// The game's own scroll bar: a thumb (foreground) that slides along a track (background) and a
/// value from 0 to 1. The track is a widget centred on its transform and sized by its local
/// scale, and the thumb is its sibling. Reposition puts the thumb under a screen point, so the bar
/// follows the finger. The value can also move a content transform between two local positions.
/// </summary>
public class UIScrollBar1 : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	public Transform background;
	public Transform foreground;
	public Direction direction = Direction.Vertical;
	/// <summary>Part of the track the thumb covers, 0..1.</summary>
	public float barSize = 0.2f;
	/// <summary>Camera that draws the bar; found by the bar's layer when not set.</summary>
	public Camera uiCamera;
	public Transform content;
	public Vector3 contentFrom;
	public Vector3 contentTo;

	[SerializeField]
	float mValue;

	/// <summary>0 at the start of the track (left, or top for a vertical bar), 1 at the end.</summary>
	public float scrollValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			UpdateVisuals();
		}
	}

	void Start()
	{
		UpdateVisuals();
	}

	/// <summary>
	/// Moves the thumb so that its centre is under the screen position, clamped to the track.
	/// </summary>
	public void Reposition(Vector2 screenPos)
	{
		Transform track = background != null ? background : transform;
		Camera cam = uiCamera;
		if (cam == null)
		{
			cam = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		if (cam == null)
		{
			return;
		}

		Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
		Plane plane = new Plane(track.rotation * Vector3.back, track.position);
		float distance;
		if (!plane.Raycast(ray, out distance))
		{
			return;
		}
		Vector3 local = track.InverseTransformPoint(ray.GetPoint(distance));

		// The track spans -0.5..0.5 in its own space; the thumb centre moves within the part of
		// it that keeps the whole thumb on the track.
		float position = direction == Direction.Horizontal ? local.x + 0.5f : 0.5f - local.y;
		float size = Mathf.Clamp01(barSize);
		float travel = 1f - size;
		scrollValue = travel > 0f ? (position - size * 0.5f) / travel : 0f;
	}

	void UpdateVisuals()
	{
		float size = Mathf.Clamp01(barSize);
		if (background != null && foreground != null)
		{
			// Thumb centre along the track, -0.5..0.5 of the track's length.
			float offset = mValue * (1f - size) + size * 0.5f - 0.5f;
			Vector3 scale = background.localScale;
			Vector3 position = background.localPosition;
			Vector3 thumbScale = foreground.localScale;
			if (direction == Direction.Horizontal)
			{
				position.x += offset * scale.x;
				thumbScale.x = scale.x * size;
			}
			else
			{
				position.y -= offset * scale.y;
				thumbScale.y = scale.y * size;
			}
			position.z = foreground.localPosition.z;
			foreground.localPosition = position;
			foreground.localScale = thumbScale;
		}
		if (content != null)
		{
			content.localPosition = Vector3.Lerp(contentFrom, contentTo, mValue);
		}
	}
}
