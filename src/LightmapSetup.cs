using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LightmapSetup : MonoBehaviour {
	
	/* Anywhere in a scene with this component causes lightmaps of that scene to be loaded. */

	// A set of lightmap textures to be loaded in to the scene.
	public List<Texture2D> TextureList;
	
	/// <summary>
	/// These overrides apply only when both a texture and its material are assigned.
	/// </summary>
	public Texture2D oldCastleLightmapTexture;
	public Material oldCastleGlobalMaterial;
	public Material oldCastleWaterGlobalMaterial;

	public Texture2D oldKrinklesLightmapTexture;
	public Material oldKrinklesGlobalMaterial;
	

	// Use this for initialization
	void Start () {
		// Load Lightmaps
		// Create an arry of LightmapData based off of the size of the lightmap data we are given.
		LightmapData[] arrayofLightmaps = new LightmapData[TextureList.Count];
		
		// Iterate over this new array, and load textures from the textures list we given
		for(int i=0; i < arrayofLightmaps.Length; i++) {
			// If no lightmap, create one
			if (arrayofLightmaps[i] == null)
				arrayofLightmaps[i] = new LightmapData();
			// Set its far lightmap to the texture we loaded in
			arrayofLightmaps[i].lightmapFar = TextureList[i];
		}
		//Assign the lightmap array to unity's lightmap settings
		LightmapSettings.lightmaps = arrayofLightmaps;
		
		//To maintain the look of the lightmapping for the scene we will set the lightmap mode to Single
		LightmapSettings.lightmapsMode = LightmapsMode.Single;
		
		//WORKAROUND: some lightmaps seem texts seem to work/not work depending on if another material's _LightmapTexture's slot is empty or not
		//RESOLUTION: we'll just overwrite that material's texture anyway, FFS!
		if(oldCastleLightmapTexture&&oldCastleGlobalMaterial){
			// Only the castle texture and the global material are checked, so the water material
			// must also be assigned.
			oldCastleGlobalMaterial.SetTexture("_LightmapTexture", oldCastleLightmapTexture);
			oldCastleWaterGlobalMaterial.SetTexture("_LightmapTexture", oldCastleLightmapTexture);
		}

		if(oldKrinklesLightmapTexture&&oldKrinklesGlobalMaterial){
			oldKrinklesGlobalMaterial.SetTexture("_MainTex", oldKrinklesLightmapTexture);
			// Needs a SetupKrinkleMaterial instance to exist when Start runs.
			SetupKrinkleMaterial.Instance.SetMaterial(oldKrinklesLightmapTexture);
		}
	}
}
