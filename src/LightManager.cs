/*
 * Keeps an ordered list of SpellLight components and pushes lighting values to global shader
 * properties. Each of the four properties writes through to the global of the same name when set,
 * and ApplyAllIntensities pushes all four again. ApplyAllLights fills MAX_LIGHT numbered slots
 * from the front of the list: an active, enabled light applies itself, and every other slot gets
 * zeroed globals. List order therefore decides which lights are shown. Reordering and RemoveLight
 * reapply the slots at once, but AddLight does not.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class LightManager : MonoBehaviour
{
	/// <summary>
	/// Number of shader light slots. Global names get the slot index as a suffix, so 3 yields
	/// m_lightPositions0 to m_lightPositions2.
	/// </summary>
	public const int MAX_LIGHT = 3;

	/// <summary>
	/// Index in this list is the shader slot. Entries past MAX_LIGHT stay registered but are not
	/// applied until they move forward.
	/// </summary>
	List<SpellLight> listLights = new List<SpellLight>();

	[SerializeField] Color m_specularColor = Color.white;
	/// <summary>
	/// The setter pushes the value immediately, so shaders change without waiting for
	/// ApplyAllIntensities.
	/// </summary>
	public Color SpecularColor
	{
		get { return m_specularColor; }
		set { 
			m_specularColor = value;
			Shader.SetGlobalColor("m_specularColor", m_specularColor);
		}
	}

	[SerializeField] Color m_ambientColor = Color.white;
	public Color AmbientColor
	{
		get { return m_ambientColor; }
		set { 
			m_ambientColor = value; 
			Shader.SetGlobalColor("m_ambientColor", m_ambientColor);
		}
	}

	[SerializeField] float m_ambientIntensity = 0.8f;
	public float AmbientIntensity
	{
		get { return m_ambientIntensity; }
		set { 
			m_ambientIntensity = value;
			Shader.SetGlobalFloat("m_ambientIntensity",m_ambientIntensity);
		}
	}

	[SerializeField] Vector3 m_attenuanceConstants = new Vector3(1.0f,0.5f,0.3f);
	public Vector3 AttenuanceConstants
	{
		get { return m_attenuanceConstants; }
		set {
			m_attenuanceConstants = value;
			Shader.SetGlobalVector("m_attenuanceConstants",m_attenuanceConstants);
		}
	}

	/// <summary>
	/// Both pushes are delayed 0.1 seconds through Invoke by method name, so renaming either method
	/// silently breaks these calls.
	/// </summary>
	void Awake()
	{
        Invoke ("ApplyAllLights", 0.1f);
        Invoke ("ApplyAllIntensities", 0.1f);
	}

	/// <summary>
	/// In debug builds both pushes repeat every frame, so values edited directly on the serialized
	/// fields, which bypass the setters, still reach the shaders.
	/// </summary>
	void Update()
	{
		if (Debug.isDebugBuild)
		{
			Invoke("ApplyAllLights",0.1f);
			ApplyAllIntensities();
		}
	}
	
	public void ApplyAllIntensities()
	{
		Shader.SetGlobalColor("m_specularColor",m_specularColor);
		Shader.SetGlobalColor("m_ambientColor",m_ambientColor);
		Shader.SetGlobalFloat("m_ambientIntensity",m_ambientIntensity);
		Shader.SetGlobalVector("m_attenuanceConstants",m_attenuanceConstants);
	}

	public void ApplyAllLights()
	{
		// Example: with two lights where listLights[1] is inactive, slot 0 is applied by
		// listLights[0], and slots 1 and 2 are zeroed.
		for (int a = 0; a < MAX_LIGHT; a++)
		{
			if (a < listLights.Count && listLights[a].gameObject.activeSelf && listLights[a].enabled)
			{
				listLights[a].ApplyAll();
				continue;
			}

            // Zeroing clears the slot, so a removed or disabled light leaves no stale values
            // behind.
            Shader.SetGlobalVector("m_lightPositions" + a.ToString(), new Vector3(0.0f,0.0f,0.0f));
			Shader.SetGlobalColor("m_lightColors" + a.ToString(), new Color(0.0f,0.0f,0.0f,0.0f));
			Shader.SetGlobalVector("m_lightRadius" + a.ToString(), new Vector2(0.0f,0.0f));
			Shader.SetGlobalFloat("m_specularIntensity" + a.ToString(), 0.0f);
			Shader.SetGlobalFloat("m_diffuseIntensity" + a.ToString(), 0.0f);
		}
	}

	public int FindIndexInList(SpellLight p_light)
	{
		for(int a = 0; a < listLights.Count; a++)
		{
			if (listLights[a] == p_light)
				return a;
		}
		
		return -1;
	}

	/// <summary>
	/// Remove and then insert moves the light to slot 0 and shifts the others back by one. A light
	/// at index 3 enters the applied range, and the one at index 2 leaves it.
	/// </summary>
	public void BringToBeginOfList(SpellLight p_light)
	{
		if (listLights.Contains(p_light))
		{
			listLights.Remove(p_light);
			listLights.Insert(0, p_light);
			ApplyAllLights();
		}
	}

	/// <summary>
	/// Moving a light to the end can push it past the MAX_LIGHT slots, which hides it.
	/// </summary>
	public void SendToTheEndOfList(SpellLight p_light)
	{
		if (listLights.Contains(p_light))
		{
			listLights.Remove(p_light);
			listLights.Add(p_light);
			ApplyAllLights();
		}
	}

	public void RemoveLight(SpellLight p_light)
	{
		if (listLights.Contains(p_light))
		{
			listLights.Remove(p_light);
			p_light.Owner = null;
			p_light.enabled = false;
			ApplyAllLights();
		}
	}

	/// <summary>
	/// New lights go to the front and duplicates are ignored. Slots only update on the next
	/// ApplyAllLights call, such as a reorder or the debug refresh.
	/// </summary>
	public void AddLight(SpellLight p_light)
	{
		if (!listLights.Contains(p_light))
		{
			listLights.Insert(0, p_light);
			p_light.Owner = this;
			p_light.enabled = true;
		}
	}
}
