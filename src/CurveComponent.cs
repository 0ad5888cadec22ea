using UnityEngine;

/// <summary>
/// Turns screen points into rays from the gameplay camera and ground points. The camera is a live
/// camera tagged "MainCamera", else the first enabled camera that renders the "Environment" layer. The ground is whatever the ray hits on the "Environment"
/// layer, else the plane y = 0.
/// </summary>
public static class CurveComponent
{
	public static Camera GameplayCamera
	{
		get { return FindCamera(); }
	}

	static Camera FindCamera()
	{
		int environment = LayerMask.NameToLayer("Environment");
		int mask = environment >= 0 ? 1 << environment : -1;
		Camera fallback = null;
		foreach (Camera cam in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
		{
			if (!cam.enabled)
			{
				continue;
			}
			if (cam.CompareTag("MainCamera"))
			{
				return cam;
			}
			if (fallback == null && (cam.cullingMask & mask) != 0)
			{
				fallback = cam;
			}
		}
		return fallback;
	}

	/// <summary>Physics ray from the gameplay camera through the screen point; false without a camera.</summary>
	public static bool Raycast(Vector3 screenPos, out RaycastHit hit, int layerMask)
	{
		hit = new RaycastHit();
		Camera cam = GameplayCamera;
		if (cam == null)
		{
			return false;
		}
		return Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, layerMask);
	}

	/// <summary>
	/// The ground point under the screen point. False when there is no camera or the ray never
	/// reaches the ground; the point is then the ray origin dropped to y = 0 (zero without a camera).
	/// </summary>
	public static bool GetCollisionPoint(Vector3 screenPos, out Vector3 worldPoint)
	{
		Camera cam = GameplayCamera;
		if (cam == null)
		{
			worldPoint = Vector3.zero;
			return false;
		}
		Ray ray = cam.ScreenPointToRay(screenPos);

		int environment = LayerMask.NameToLayer("Environment");
		RaycastHit hit;
		if (environment >= 0 && Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << environment))
		{
			worldPoint = hit.point;
			return true;
		}

		Plane ground = new Plane(Vector3.up, Vector3.zero);
		float enter;
		if (ground.Raycast(ray, out enter))
		{
			worldPoint = ray.GetPoint(enter);
			return true;
		}

		worldPoint = new Vector3(ray.origin.x, 0f, ray.origin.z);
		return false;
	}
}
