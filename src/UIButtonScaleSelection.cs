using UnityEngine;

/**
 * @en
 * @brief Base class for buttons with scale behaviour.
 * 
 * @ko
 * @brief Clase base para botones con comportamiento escalable.
 */
public class UIButtonScaleSelection : MonoBehaviour
{   
    public Transform m_tweenTarget;
    public Vector3 m_hover = new Vector3(0.9f, 0.9f, 0.9f);
    public Vector3 m_pressed = new Vector3(1.1f, 1.1f, 1.1f);
	/// <summary>
	/// The selected scale replaces the resting scale while a button is pressed; Unpressed restores
	/// the initial scale.
	/// </summary>
	public Vector3 m_selectedScale = new Vector3(1f, 1f, 1f);	
    public float m_duration = 0.1f;
	
	protected BoxCollider m_boxCollider;
	protected Vector3 m_scale;
	protected Vector3 m_initScale;
    protected bool m_started = false;
    protected bool m_highlighted = false;

    public BoxCollider ButtonBoxCollider { get { return m_boxCollider; } set { m_boxCollider = value; } }

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {
        // Start can also be called early from OnPress or OnHover, so the guard makes sure the
        // initial scale is captured only once.
        if (!m_started)
        {
			m_boxCollider = gameObject.GetComponent<BoxCollider>();
            m_started = true;
            if (m_tweenTarget == null)
            {
                m_tweenTarget = base.transform;
            }
			m_scale = m_tweenTarget.localScale;
			m_initScale = m_scale;
        }
    }

    protected virtual void OnEnable()
    {
        if (m_started && m_highlighted)
        {
            OnHover(UICamera.IsHighlighted(base.gameObject));
        }
    }

    protected virtual void OnDisable()
    {
        if (m_tweenTarget != null)
        {
            // A tween cut off by disabling would leave a partial scale, so the tween is snapped to
            // the resting scale and stopped.
            TweenScale component = m_tweenTarget.GetComponent<TweenScale>();
            if (component != null)
            {
                component.scale = m_scale;
                component.enabled = false;
            }
        }
    }

    public virtual void OnPress(bool isPressed)
    {
        if (base.enabled)
        {
            if (!m_started)
            {
                Start();
            }
			m_scale = m_selectedScale;
			// The pressed and hover factors multiply the selected scale. With a selected scale of
			// 1, a press tweens to 1.1 and a hover to 0.9.
			TweenScale.Begin(m_tweenTarget.gameObject, m_duration, isPressed ? Vector3.Scale(m_scale, m_pressed) : (UICamera.IsHighlighted(base.gameObject) ? Vector3.Scale(m_scale, m_hover) : m_scale)).method = UITweener.Method.EaseInOut;
        }
    }

    public virtual void Unpressed()
    {
		m_scale = m_initScale;
        TweenScale.Begin(m_tweenTarget.gameObject, m_duration, m_scale).method = UITweener.Method.EaseInOut;
    }

    protected virtual void OnHover(bool isOver)
    {   
        // Hovering does nothing while input is locked, so buttons do not react behind popups.
        if(LockInteraction.LockedInput())
            return;
            
        if (base.enabled)
        {
            if (!m_started)
            {
                Start();
            }
        
			TweenScale.Begin(m_tweenTarget.gameObject, m_duration, isOver ? Vector3.Scale(m_scale, m_hover) : m_scale).method = UITweener.Method.EaseInOut;
            // Remembered so that OnEnable can restore the hover state when the button is
            // re-enabled.
            m_highlighted = isOver;
        }
    }

	/// <summary>
	/// A press on pressed where one button of a list is picked at a time. A button with the picked
	/// one's id is the second press: true, and nothing changes. Any other releases the picked one
	/// and is picked instead; index follows it when it is in buttons.
	/// </summary>
	public static bool Pick<T>(ref T picked, T pressed, System.Func<T, int> id, System.Collections.Generic.List<T> buttons, ref int index) where T : UIButtonScaleSelection
	{
		if (picked != null)
		{
			if (id(pressed) == id(picked))
			{
				return true;
			}
			picked.Unpressed();
		}
		picked = pressed;
		int i = buttons.IndexOf(pressed);
		if (i >= 0)
		{
			index = i;
		}
		return false;
	}

	/// <summary>Releases the picked button, if any, and forgets it.</summary>
	public static void Release<T>(ref T picked) where T : UIButtonScaleSelection
	{
		if (picked != null)
		{
			picked.Unpressed();
			picked = null;
		}
	}

	/// <summary>Moves index by step round buttons (cursor keys) and presses the button there, with the select sound.</summary>
	public static void PressNext<T>(System.Collections.Generic.List<T> buttons, ref int index, int step) where T : UIButtonScaleSelection
	{
		index = (index + buttons.Count + step) % buttons.Count;
		SoundFXManager.Play("Button_Select", false);
		buttons[index].OnPress(true);
	}
}
