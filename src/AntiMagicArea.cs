using UnityEngine;

/// <summary>
/// Marks a zone where spells do not work. Its trigger collider (on the "EnemiesTrigger" layer,
/// object named "AntiMagicArea") cuts fire walls (antiFire) and mud strips (antiEarth) and makes
/// energy bolts fizzle.
/// </summary>
public class AntiMagicArea : MonoBehaviour
{
	[System.Serializable]
	public class AntiMagicProperties
	{
		public bool antiFire = true;
		public bool antiEarth = true;
	}

	public AntiMagicProperties antiMagicProperties = new AntiMagicProperties();
}
