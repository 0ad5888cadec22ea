// Stand-in for the NGUI UI plugin (not the plugin itself): widgets and the slider. They hold
// their state only (the slider follows a press or drag on it); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;

	public Color color { get { return mColor; } set { mColor = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value; } }
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	/// <summary>How much of the sprite shows, 0..1.</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
	[SerializeField] Material mMaterial;

	/// <summary>The texture's material; one is made on the first read if none was set.</summary>
	public Material material
	{
		get
		{
			if (mMaterial == null) mMaterial = new Material((Shader)null);
			return mMaterial;
		}
		set { mMaterial = value; }
	}
}

public class UISlider : IgnoreTimeScale
{
	public delegate void OnValueChange(float val);

	[SerializeField] float mValue = 1f;

	/// <summary>Called with the new value whenever sliderValue changes.</summary>
	public OnValueChange onValueChange;

	/// <summary>The slider's value, 0..1.</summary>
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (onValueChange != null) onValueChange(v);
		}
	}

	/// <summary>A press or a drag on the slider's collider sets the value from where along it the pointer is (left 0, right 1).</summary>
	void OnPress(bool isPressed)
	{
		if (isPressed) OnDrag(Vector2.zero);
	}

	void OnDrag(Vector2 delta)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Vector3 p = transform.InverseTransformPoint(UICamera.current.ScreenPointToRay(Input.mousePosition).origin);
		sliderValue = (p.x - box.center.x) / box.size.x + 0.5f;
	}
}
