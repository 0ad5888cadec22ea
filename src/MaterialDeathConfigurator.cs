using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How a dead creature dissolves, by its type and then by the element that killed it: whether it
/// dissolves at all, how long, the grain of the dissolve and its edge and tint colours.
/// </summary>
public static class MaterialDeathConfigurator
{
	public class InnerConfiguration
	{
		public bool iCanDissolve = true;
		public float seconds = 1.5f;
		public float dissolveGranularity = 1f;
		/// <summary>Colour of the dissolving edge.</summary>
		public Color color = Color.white;
		/// <summary>Tint of the body while it dissolves.</summary>
		public Color colorTex = Color.white;

		public InnerConfiguration() { }

		public InnerConfiguration(bool canDissolve, float seconds, float granularity, Color color, Color colorTex)
		{
			iCanDissolve = canDissolve;
			this.seconds = seconds;
			dissolveGranularity = granularity;
			this.color = color;
			this.colorTex = colorTex;
		}
	}

	public class ConfiguratorEntry
	{
		public InnerConfiguration defaultConfiguration = new InnerConfiguration();
		public Dictionary<Element, InnerConfiguration> byElement = new Dictionary<Element, InnerConfiguration>();

		/// <summary>The dissolve for a death by this element (the default one when none is set).</summary>
		public InnerConfiguration queryByElement(Element element)
		{
			InnerConfiguration inner;
			return byElement.TryGetValue(element, out inner) ? inner : defaultConfiguration;
		}
	}

	static Dictionary<Krinkle.EnumType, ConfiguratorEntry> entries;

	static ConfiguratorEntry Standard(float seconds)
	{
		ConfiguratorEntry e = new ConfiguratorEntry();
		e.defaultConfiguration = new InnerConfiguration(true, seconds, 1f, new Color(1f, 0.9f, 0.6f), new Color(0.8f, 0.8f, 0.8f));
		e.byElement[Element.Fire] = new InnerConfiguration(true, seconds, 1.5f, new Color(1f, 0.45f, 0.1f), new Color(0.25f, 0.2f, 0.2f));
		e.byElement[Element.Water] = new InnerConfiguration(true, seconds, 0.8f, new Color(0.6f, 0.85f, 1f), new Color(0.7f, 0.85f, 1f));
		e.byElement[Element.Earth] = new InnerConfiguration(true, seconds, 2f, new Color(0.5f, 0.35f, 0.2f), new Color(0.5f, 0.4f, 0.3f));
		e.byElement[Element.Air] = new InnerConfiguration(true, seconds, 1.2f, new Color(0.9f, 1f, 0.9f), new Color(0.9f, 1f, 0.9f));
		e.byElement[Element.Energy] = new InnerConfiguration(true, seconds, 0.6f, new Color(1f, 1f, 0.5f), new Color(1f, 1f, 0.7f));
		e.byElement[Element.Thunder] = new InnerConfiguration(true, seconds, 0.6f, new Color(0.7f, 0.7f, 1f), new Color(0.3f, 0.3f, 0.4f));
		return e;
	}

	static Dictionary<Krinkle.EnumType, ConfiguratorEntry> Entries
	{
		get
		{
			if (entries == null)
			{
				entries = new Dictionary<Krinkle.EnumType, ConfiguratorEntry>();
				foreach (Krinkle.EnumType type in System.Enum.GetValues(typeof(Krinkle.EnumType)))
					entries[type] = Standard(1.5f);
				// The bosses fall slowly; their death clip has played by then.
				entries[Krinkle.EnumType.Robot] = Standard(3f);
				entries[Krinkle.EnumType.Undead] = Standard(3f);
				entries[Krinkle.EnumType.King] = Standard(3f);
			}
			return entries;
		}
	}

	public static ConfiguratorEntry GetVisualConfiguration(Krinkle.EnumType type)
	{
		ConfiguratorEntry entry;
		return Entries.TryGetValue(type, out entry) ? entry : Entries[Krinkle.EnumType.Normal];
	}
}
