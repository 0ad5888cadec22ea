/*
 * Copies the configured fog start, end and colour into global shader values when enabled, then
 * switches itself off again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogConfigurator : MonoBehaviour {

	public VisualSceneLoader.Entry configuration;
	
	// Use this for initialization
	void Awake () {
		enabled = false;
	}
	
	void OnEnable(){
		Shader.SetGlobalFloat("_FogStart", configuration.fogStart);
		Shader.SetGlobalFloat("_FogEnd", configuration.fogEnd);
		Shader.SetGlobalColor("_FogColor", configuration.FogColor);
		
		enabled = false;
	}
}
