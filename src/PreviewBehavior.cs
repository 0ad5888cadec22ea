using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The krinkle preview of the level selection. The preview krinkles (InfoKrinkle) register in
/// infoKrinkleList. A click on one, or R1/L1 with a cursor to step through them, selects it:
/// its border shows, the others' are cleared, and the info window shows its name, description
/// and resistance.
/// </summary>
public class PreviewBehavior : MonoBehaviour
{
	public static PreviewBehavior Instance { get; private set; }

	public List<InfoKrinkle> infoKrinkleList = new List<InfoKrinkle>();
	public UIInfoWindow infoWindow;
	/// <summary>Camera that shows the preview krinkles; the first camera found when not set.</summary>
	public Camera previewCamera;
	public float rayDistance = 1000f;

	private int selected = -1;
	private RaltazoInput hookedInput;

	private void Awake()
	{
		Instance = this;
		HideInfoWindow();
	}

	private void OnDestroy()
	{
		Unhook();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnEnable()
	{
		Hook();
	}

	private void OnDisable()
	{
		Unhook();
		DisableKrinkleList();
		HideInfoWindow();
	}

	private void Hook()
	{
		if (hookedInput == null && RaltazoInput.Instance != null)
		{
			hookedInput = RaltazoInput.Instance;
			hookedInput.OnButtonPress += OnButtonPress;
		}
	}

	private void Unhook()
	{
		if (hookedInput != null)
		{
			hookedInput.OnButtonPress -= OnButtonPress;
			hookedInput = null;
		}
	}

	/// <summary>
	/// Clears the selection border of every preview krinkle.
	/// </summary>
	public void DisableKrinkleList()
	{
		infoKrinkleList.RemoveAll(k => k == null);
		foreach (InfoKrinkle krinkle in new List<InfoKrinkle>(infoKrinkleList))
		{
			krinkle.DisableKrinkleSelect();
		}
	}

	/// <summary>True while the level selection's cards are shown: the preview krinkles stay in
	/// place meanwhile, but are picked only there.</summary>
	private static bool Shown
	{
		get { return UIStageCardsSelection.Instance != null && UIStageCardsSelection.Instance.isActiveAndEnabled; }
	}

	private void Update()
	{
		Hook();
		if (!Shown && selected >= 0)
		{
			DisableKrinkleList();
			HideInfoWindow();
		}
		if (!Shown || LockInteraction.LockedInput() || !Input.GetMouseButtonDown(0))
		{
			return;
		}
		Camera cam = previewCamera != null ? previewCamera : (Camera)FindObjectOfType(typeof(Camera));
		if (cam == null)
		{
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, rayDistance))
		{
			InfoKrinkle krinkle = null;
			for (Transform t = hit.collider.transform; t != null && krinkle == null; t = t.parent)
			{
				krinkle = t.GetComponent<InfoKrinkle>();
			}
			if (krinkle != null)
			{
				Select(krinkle);
			}
		}
	}

	private void OnButtonPress(RaltazoInput.Button button)
	{
		if (!RaltazoInput.useCursor || !Shown || LockInteraction.LockedInput())
		{
			return;
		}
		infoKrinkleList.RemoveAll(k => k == null);
		int count = infoKrinkleList.Count;
		if (count == 0)
		{
			return;
		}
		if (button == RaltazoInput.Button.PS_R1)
		{
			Select(infoKrinkleList[(selected + 1 + count) % count]);
		}
		else if (button == RaltazoInput.Button.PS_L1)
		{
			Select(infoKrinkleList[(selected < 0 ? count - 1 : (selected - 1 + count) % count)]);
		}
	}

	private void Select(InfoKrinkle krinkle)
	{
		selected = infoKrinkleList.IndexOf(krinkle);
		if (infoWindow != null)
		{
			infoWindow.gameObject.SetActive(true);
			infoWindow.SetInfoWindow(krinkle);
		}
		else
		{
			krinkle.EnableKrinkleSelect();
		}
	}

	private void HideInfoWindow()
	{
		selected = -1;
		if (infoWindow != null && infoWindow.gameObject != gameObject)
		{
			infoWindow.gameObject.SetActive(false);
		}
	}
}
