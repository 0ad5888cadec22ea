using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How a hit looks, by element: the blink colour, its speed and how long it lasts. The entries
/// are shared (one object per element), and so is the blink material the creature effects copy
/// (the resource "Materials/KrinkleBlink", else one made with the "Krinkle/BlinkDissolve" shader).
/// </summary>
public static class HealthVisualFeedbackConfigurator
{
	public class ConfiguratorEntry
	{
		public float TimeToBlinkSec;
		/// <summary>Radians per second of the blink's sine.</summary>
		public float BlinkSpeed;
		public Color color;

		public ConfiguratorEntry(float timeToBlinkSec, float blinkSpeed, Color color)
		{
			TimeToBlinkSec = timeToBlinkSec;
			BlinkSpeed = blinkSpeed;
			this.color = color;
		}
	}

	public const string BlinkMaterialResource = "Materials/KrinkleBlink";
	public const string BlinkShader = "Krinkle/BlinkDissolve";

	static Material sharedBlinkMaterial;
	static Dictionary<Element, ConfiguratorEntry> entries;

	public static Material SharedBlinkMaterial
	{
		get
		{
			if (sharedBlinkMaterial == null)
			{
				Material asset = Resources.Load(BlinkMaterialResource) as Material;
				sharedBlinkMaterial = asset != null ? asset : new Material(Shader.Find(BlinkShader));
			}
			return sharedBlinkMaterial;
		}
	}

	static Dictionary<Element, ConfiguratorEntry> Entries
	{
		get
		{
			if (entries == null)
			{
				entries = new Dictionary<Element, ConfiguratorEntry>();
				entries[Element.Fire] = new ConfiguratorEntry(2f, 12f, new Color(1f, 0.35f, 0.1f));
				entries[Element.Water] = new ConfiguratorEntry(1f, 8f, new Color(0.45f, 0.75f, 1f));
				entries[Element.Earth] = new ConfiguratorEntry(1f, 8f, new Color(0.55f, 0.4f, 0.2f));
				entries[Element.Air] = new ConfiguratorEntry(0.6f, 14f, new Color(0.85f, 1f, 0.85f));
				entries[Element.Energy] = new ConfiguratorEntry(0.5f, 20f, new Color(1f, 1f, 0.4f));
				entries[Element.Thunder] = new ConfiguratorEntry(0.6f, 20f, new Color(0.7f, 0.7f, 1f));
				entries[Element.Spike] = new ConfiguratorEntry(0.8f, 10f, new Color(0.6f, 0.5f, 0.3f));
				entries[Element.None] = new ConfiguratorEntry(0.4f, 16f, new Color(1f, 0.2f, 0.2f));
			}
			return entries;
		}
	}

	/// <summary>The shared entry of the element (the same object on every call).</summary>
	public static ConfiguratorEntry GetVisualConfiguration(Element element)
	{
		ConfiguratorEntry entry;
		return Entries.TryGetValue(element, out entry) ? entry : Entries[Element.None];
	}
}
