/*
 * Each frame, when the king's vulnerability element changes, sends the swap signals and shows only
 * the matching crown jewel child.
 */
using UnityEngine;

public class CrownJewelColor : MonoBehaviour 
{
	public KingResistance resistance;

	public Transform crown;
	public string jewelName = "c_king_crown_jewel";

	private Element? jewel;

	public SignalSender jewelSwapSignals;

	private void Update () 
	{ 
		var newJewel = resistance.Vunerability;

		if (jewel == newJewel)
			return;

		jewel = newJewel; 
		jewelSwapSignals.SendSignals (this);

		foreach (Transform part in crown) 
		{
			var name = part.name;

			if (!name.Contains(jewelName))
				continue;

			// With element Air, only the child named c_king_crown_jewel_air stays active.
			part.gameObject.SetActive(name == jewelName + "_" + jewel.ToString().ToLower());
		}
	}
}
