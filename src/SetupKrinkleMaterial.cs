using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the krinkles' shared materials in the stage scene; LightmapSetup gives them the stage's
/// krinkle lightmap texture through SetMaterial.
/// </summary>
public class SetupKrinkleMaterial : MonoBehaviour
{
	public static SetupKrinkleMaterial Instance { get; private set; }

	public List<Material> materials = new List<Material>();
	public string textureProperty = "_MainTex";

	Texture2D current;

	public Texture2D Current { get { return current; } }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if ((object)Instance == this) Instance = null;
	}

	public void SetMaterial(Texture2D texture)
	{
		current = texture;
		foreach (Material m in materials)
			if (m != null) m.SetTexture(textureProperty, texture);
	}
}
