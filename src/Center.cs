using UnityEngine;
using System.Collections.Generic;

public class Center : IAlignment {
	
	public float center = 0f;
	
	
	public override Formation.Data Info {
		set {
			center = value.SpawnBounds.center.x;
		}
	}
	
	
	/// <summary>
	/// Shifts every spot by the same amount so that the middle of the group lands on center.
	/// </summary>
	public override void Align(List<Formation.Spot> spots) {
		float left = Mathf.Infinity;
		float right = Mathf.NegativeInfinity;
		foreach (Formation.Spot spot in spots) {
			left = Mathf.Min(left, spot.position.x);
			right = Mathf.Max(right, spot.position.x);
		}
		float centerDif = center - (left + right) * 0.5f;
		foreach (Formation.Spot spot in spots) {
			spot.position.x += centerDif;
		}
	}
}
