using UnityEngine;

/// <summary>
/// Class containing/managing all relevant spell light data.
/// Only one instance of a LightManager is required within a scene to handle all lights
/// of type SpellLight. In case a LightManager exists or is passed to an instance of this class, the light manager will be able to manage all spell lights.
/// The shader "slot" used by this instance is determined by its index in the LightManager's managed list.
/// </summary>
public class SpellLight : MonoBehaviour 
{
	/// <summary>
	/// Holds the light color.
	/// </summary>
	[SerializeField] private Color m_lightColor;

	/// <summary>
	/// Holds the range of a spell light.
	/// </summary>
	[SerializeField] private Vector2 m_lightRange;

	/// <summary>
	/// Holds the life time of the spell light. Will be automatically decreased in Update.
	/// No affect if set to zero.
	/// </summary>
	[SerializeField] private float m_lifeTime;

	/// <summary>
	/// The diffuse intensity of the spell light.
	/// </summary>
	[SerializeField] private float m_diffuseIntensity;

	/// <summary>
	/// The specular intensity of the spell light.
	/// </summary>
	[SerializeField] private float m_specularIntensity;
	
	/// <summary>
	/// The owner of the SpellLight, which is a LightManager.
	/// </summary>
	private LightManager m_owner;

	/// <summary>
	/// Optional color tweener component, which will be searched during Awake().
	/// </summary>
	private SpellLightColorTweener m_colorTweener;

	/// <summary>
	/// Optional scale/range tweener component, which will be searched during Awake().
	/// </summary>
	private SpellLightScaleTweener m_scaleTweener;

	/// <summary>
	/// Indicates if the light is active. Important for LightManager where we ask again and again for active
	/// lights.
	/// </summary>
	private bool m_active = true;

	/// <summary>
	/// Gets or sets the light color. Will immediately be applied to the shader.
	/// </summary>
	/// <value>The color of the light.</value>
	public Color LightColor 
	{
		get
		{ 
			return m_lightColor; 
		}
		set
		{ 
			this.m_lightColor = value; 
			ApplyLightColor();
		}
	}

	/// <summary>
	/// Gets or sets the range of light. This property will immediately be applied to the shader.
	/// </summary>
	/// <value>The range.</value>
	public Vector2 LightRange
	{
		get 
		{ 
			return m_lightRange; 
		}
		set 
		{ 
			m_lightRange = value;
			ApplyLightRange();
		}
	}

	/// <summary>
	/// Gets or sets the life time of the light. In seconds.
	/// </summary>
	/// <value>The life time.</value>
	public float LifeTime
	{
		get 
		{
			return m_lifeTime;
		}
		set
		{
			m_lifeTime = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the specular intensity.
	/// </summary>
	/// <value>The specular intensity.</value>
	public float SpecularIntensity
	{ 
		get 
		{ 
			return m_specularIntensity; 
		}
		set 
		{ 
			m_specularIntensity = value;
			ApplySpecularIntensity();
		}
	}

	/// <summary>
	/// Gets or sets the diffuse intensity. Will be applied immediately to the shader.
	/// </summary>
	/// <value>The diffuse intensity.</value>
	public float DiffuseIntensity
	{ 
		get 
		{ 
			return m_diffuseIntensity; 
		} 

		set 
		{ 
			this.m_diffuseIntensity = value; 
			ApplyDiffuseIntensity();
		}
	}

	/// <summary>
	/// Gets or sets the owner. Once passed, this spell light will be added to the light managers
	/// managed list. Passing null removes it from the current owner's list and clears the owner.
	/// Afterwards all properties of a light with an owner are applied to the shader.
	/// </summary>
	/// <value>The owner.</value>
	public LightManager Owner
	{
		get
		{ 
			return m_owner; 
		}

		internal set
		{ 
			if (value != null)
			{
				m_owner = value;
				// The owner is stored before AddLight, so the manager already sees this light's
				// owner when it is added.
				value.AddLight(this);
			}
			else if (m_owner != null)
			{
				m_owner.RemoveLight(this);
				m_owner = null;
			}

			// Pushes every value so the shader slot matches the manager's current ordering; a light
			// without an owner has no slot.
			if (m_owner != null)
			{
				ApplyAll();
			}
		}
	}
	
	/// <summary>
	/// Applies the light color to the shader.
	/// </summary>
	public void ApplyLightColor()
	{
		// The shader property name is the base name plus the slot index, e.g. slot 2 writes
		// "m_lightColors2".
		int slot = m_owner.FindIndexInList(this);
		Shader.SetGlobalColor("m_lightColors" + slot, m_lightColor);
	}


	/// <summary>
	/// Applies the light range, to the shader.
	/// If scale tweener has been set, this will rather calling the scaling tweener and let it adjust the light range.
	/// Otherwise call ApplyLightRange(Vector2) with a scale value of (1.0f, 1.0f).
	/// </summary>
	public void ApplyLightRange()
	{
		// When a scale tweener exists it owns the final range, so the unscaled value is never
		// written directly.
		if (m_scaleTweener)
		{
			m_scaleTweener.ApplyLightRange();
		}
		else
		{
			// A scale of (1, 1) sends the stored range unchanged, e.g. range (4, 6) is sent as (4,
			// 6).
			ApplyLightRange(new Vector2(1.0f, 1.0f));
		}
	}


	/// <summary>
	/// Applies the light range, to the shader, scaled by p_scale.
	/// If scale tweener has been set, the scaling tweener adjusts the light range instead.
	/// 
	///	Light range mutliplied by scale will be sent to the shader.
	/// </summary>
	public void ApplyLightRange(Vector2 p_scale)
	{
		if (m_scaleTweener)
		{
			m_scaleTweener.ApplyLightRange(p_scale);
		}
		else
		{
			// The slot is the current list index, so this must be re-sent whenever the manager
			// reorders its list or another light takes the slot.
			int slot = Owner.FindIndexInList(this);
			Shader.SetGlobalVector("m_lightRadius" + slot, new Vector2(LightRange.x * p_scale.x, LightRange.y * p_scale.y));
		}
	}
			
	/// <summary>
	/// Applies the diffuse intensity.
	/// </summary>
	public void ApplyDiffuseIntensity()
	{
		int slot = m_owner.FindIndexInList(this);
		Shader.SetGlobalFloat("m_diffuseIntensity" + slot, m_diffuseIntensity);
	}
	
	/// <summary>
	/// Applies the specular intensity.
	/// </summary>
	public void ApplySpecularIntensity()
	{
		int slot = m_owner.FindIndexInList(this);
		Shader.SetGlobalFloat("m_specularIntensity" + slot, m_specularIntensity);
	}

	/// <summary>
	/// Applies the position to the shader.
	/// </summary>
	public void ApplyLightPos()
	{
		int slot = m_owner.FindIndexInList(this);
		Shader.SetGlobalVector("m_lightPositions" + slot, transform.position);
	}

	/// <summary>
	/// Applies light color, intensity, range and position/transform
	/// to the shader. The index will be determined by the spell light's owner.
	/// </summary>
	public void ApplyAll()
	{
		ApplyLightColor();
		ApplyLightRange();
		ApplyLightPos();
		ApplyDiffuseIntensity();
		ApplySpecularIntensity();
	}

	/// <summary>
	/// Removes itself from the owner's managed list.
	/// </summary>
	public void OnDestroy()
	{
		if (Owner != null)
		{
			Owner.RemoveLight(this);
		}
	}

	/// <summary>
	/// Tells the owner to bring this light to the begin of the managed list.
	/// </summary>
	public void OnEnable()
	{
		m_active = true;
		// Active lights are moved to the front of the list; a light without an owner has no list.
		if (Owner != null)
		{
			Owner.BringToBeginOfList(this);
		}
	}

	/// <summary>
	/// Tells the owner to send this light to the end of the managed list.
	/// </summary>
	public void OnDisable()
	{
		m_active = false;
		// Inactive lights are moved to the end, so active ones keep the low slot indices.
		if (Owner != null)
		{
			Owner.SendToTheEndOfList(this);
		}
	}

	/// <summary>
	/// Uses the scene's LightManager if no owner was present during creation of the light.
	/// Furthermore searches for tweener components.
	/// </summary>
	public void Awake()
	{
		// Assigning Owner also adds the light and applies all values at once, before the tweeners
		// below are looked up.
		if (m_owner == null && GameManager.LightManager != null)
		{
			Owner = GameManager.LightManager;
		}

		// Tweeners are only looked up when a manager exists; without an owner this light never
		// drives any tweening.
		if (m_owner != null)
		{
			if (m_scaleTweener == null)
			{
				m_scaleTweener = gameObject.GetComponent<SpellLightScaleTweener>();
			}
			
			if (m_colorTweener == null)
			{
				m_colorTweener = gameObject.GetComponent<SpellLightColorTweener>();
			}
		}
	}

	/// <summary>
	/// Automatically adjusts the state of this light depending on gameObject activeSelf state.
	/// This state is only important for the owner (by informing him when the light state changes).
	/// Furthermore updates color and scale tweening and the lifetime.
	/// </summary>
	public void Update()
	{
		// m_active only changes once per deactivation, so the owner is told just once rather than
		// every frame.
		if (gameObject.activeSelf == false)
		{
			if (m_active)
			{
				m_active = false;
				Owner.SendToTheEndOfList(this);
			}
		}
		else
		{
			ColorTweenerUpdate();
			ScaleTweenerUpdate();
			LifeTimeUpdate();
		}
	}
	
	/// <summary>
	/// Updates the light's color through the color tweener, if one is present.
	/// </summary>
	public void ColorTweenerUpdate()
	{
		if (m_colorTweener != null)
		{
			m_colorTweener.ColorTweenerUpdate();
		}
	}
	
	/// <summary>
	/// Updates the light's scale through the scale tweener, if one is present.
	/// </summary>
	public void ScaleTweenerUpdate()
	{
		if (m_scaleTweener != null)
		{
			m_scaleTweener.ScaleTweenerUpdate();
		}
	}

	/// <summary>
	/// Updates the light's lifetime. Once the lifetime has run out,
	/// the light is removed from the owner's managed list.
	/// </summary>
	public void LifeTimeUpdate()
	{
		// A lifetime of zero or less means the light never expires and nothing is counted down.
		if (LifeTime > 0.0f)
		{
			float deltaTime = Time.deltaTime;
			// The last frame clamps to zero instead of going negative, e.g. 0.01 left with a 0.016
			// step ends at 0.
			if (LifeTime > deltaTime)
			{
				LifeTime -= deltaTime;
			}
			else
			{
				LifeTime = 0.0f;
				// Only removes the light from the manager's list; the component and its GameObject
				// remain and keep running Update.
				if (Owner != null)
				{
					Owner.RemoveLight(this);
				}
			}
		}
	}
}
