/*
 * On wake, redirects the attached camera into a new half-screen-size render texture.
 */
using UnityEngine;

public class CreateRenderTarget : MonoBehaviour {
	void Awake(){
		GetComponent<Camera>().targetTexture = new RenderTexture(Screen.width/2, Screen.height/2, 24);
	}
}
