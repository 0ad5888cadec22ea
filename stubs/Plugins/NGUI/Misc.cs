// Stand-in for the NGUI UI plugin (not the plugin itself): buttons, the event camera (hover,
// press, drag and click), camera lookup and localization.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour { }

public class UIButton : UIButtonColor { }

/// <summary>On a click, sends functionName to target (or to its own object when target is null).</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// <summary>The click (UICamera sends "OnClick" to the button's object).</summary>
	public void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// The event camera, on a camera object: each frame the mouse (finger 0) is cast through that camera
/// against the colliders on the layers it draws, and the nearest is hoveredObject. The widget under
/// it gets OnHover(true), and OnHover(false) when the pointer leaves; the widget under a press gets
/// OnPress(true), OnDrag(delta) whenever the pointer moves while held, and at the release
/// OnPress(false), then OnClick when the pointer is still on it.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The object under the pointer (null: none).</summary>
	public static GameObject hoveredObject;

	/// <summary>The camera whose events are being sent.</summary>
	internal static Camera current;

	GameObject pressed;
	bool down;
	Vector3 last;

	public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }

	void Update()
	{
		Camera cam = current = GetComponent<Camera>();
		RaycastHit hit;
		GameObject over = Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, cam.cullingMask) ? hit.collider.gameObject : null;
		if (over != hoveredObject)
		{
			if (hoveredObject != null) hoveredObject.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
			hoveredObject = over;
			if (over != null) over.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
		}
		bool wasDown = down;
		down = Input.GetMouseButton(0);
		if (down && !wasDown)
		{
			pressed = over;
			if (pressed != null) pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		else if (!down && wasDown && pressed != null)
		{
			GameObject released = pressed;
			pressed = null;
			released.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (released == over) released.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		else if (down && pressed != null && Input.mousePosition != last)
		{
			pressed.SendMessage("OnDrag", (Vector2)(Input.mousePosition - last), SendMessageOptions.DontRequireReceiver);
		}
		last = Input.mousePosition;
	}
}

public static class NGUITools
{
	/// <summary>A live, enabled camera whose culling mask includes the layer, else null.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		if (layer < 0 || layer > 31) return null;
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if (cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		return null;
	}
}

/// <summary>
/// Texts by key. The live component's entries hold lines "key = value" (a "\n" in a value is a
/// line break); they are read in Awake, and read again if the array is replaced later.
/// </summary>
public class Localization : MonoBehaviour
{
	static Localization instance;

	public string[] entries;

	readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	string[] parsed;

	void Awake()
	{
		instance = this;
		Parse();
	}

	void OnDestroy()
	{
		if ((object)instance == this) instance = null;
	}

	void Parse()
	{
		parsed = entries;
		texts.Clear();
		if (entries == null) return;
		foreach (string line in entries)
		{
			if (line == null) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			if (key.Length == 0) continue;
			texts[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	/// <summary>The loaded text for the key, else the key itself.</summary>
	public static string Localize(string key)
	{
		if (key == null) return null;
		if (!instance) instance = Object.FindObjectOfType<Localization>();
		if (!instance) return key;
		if (instance.parsed != instance.entries) instance.Parse();
		string value;
		return instance.texts.TryGetValue(key, out value) ? value : key;
	}
}
