/*
 * Turns this object every frame so it faces the assigned camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	public Camera cam;
	
	[ExecuteInEditMode()]
	 void Update () {
	 	transform.LookAt(cam.transform.position);
	 }	
}
