using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The stage data. "Data/Squads" holds the shared squad patterns (position sets, written out or
/// made from a procedural formation) and the krinkle groups; "Data/StageNN" (NN = the stage index,
/// LevelParameter.LevelToLoad, two digits) holds a stage: star thresholds, no-damage bonus, krinkle
/// levels and its waves, each with squads (Squad.Resource XML) and barrels. The files are
/// TextAssets registered under those resource paths.
/// </summary>
public static class WaveManager
{
	public const string SquadsResource = "Data/Squads";
	public const string StageResourcePrefix = "Data/Stage";

	static Dictionary<string, Squad.Resource> globalSquads = new Dictionary<string, Squad.Resource>();
	static Dictionary<string, KrinkleSet.Info> globalGroups = new Dictionary<string, KrinkleSet.Info>();
	static Dictionary<string, Formation.Data> globalFormations = new Dictionary<string, Formation.Data>();

	/// <summary>Shared squad patterns by name (their Positions are used).</summary>
	public static Dictionary<string, Squad.Resource> GlobalSquads { get { return globalSquads; } }

	/// <summary>Krinkle groups by name: a squad naming a group gets one of its krinkles at random.</summary>
	public static Dictionary<string, KrinkleSet.Info> GlobalGroups { get { return globalGroups; } }

	public class BarrelInfo
	{
		public string content;
		public float spawnTime;
		public float x;
		public float z;
	}

	public class WaveInfo
	{
		public List<Squad.Resource> squads = new List<Squad.Resource>();
		public List<BarrelInfo> barrels = new List<BarrelInfo>();
	}

	public class StageInfo
	{
		public int id;
		public int minPoint2Star;
		public int minPoint3Star;
		public int noDmgBonus;
		public float timeBetweenWaves = 3f;
		public int defaultLevel;
		public Dictionary<string, int> levels = new Dictionary<string, int>();
		public List<WaveInfo> waves = new List<WaveInfo>();
	}

	public static string StageResource(int index)
	{
		return StageResourcePrefix + index.ToString("00", CultureInfo.InvariantCulture);
	}

	static XmlDocument LoadXml(string path)
	{
		TextAsset asset = Resources.Load(path) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("[WaveManager] No data at " + path);
			return null;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		return doc;
	}

	/// <summary>
	/// Reads the shared patterns and groups. Procedural formations are laid out in the given spawn
	/// bounds and kept as positions relative to its centre.
	/// </summary>
	public static void LoadGlobals(Bounds spawnBounds)
	{
		globalSquads = new Dictionary<string, Squad.Resource>();
		globalGroups = new Dictionary<string, KrinkleSet.Info>();
		globalFormations = new Dictionary<string, Formation.Data>();
		XmlDocument doc = LoadXml(SquadsResource);
		if (doc == null) return;

		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if (!(node is XmlElement)) continue;
			switch (node.Name)
			{
				case "Squad":
					{
						Squad.Resource pattern = Squad.Resource.LoadSquadFromXml(node);
						if (!string.IsNullOrEmpty(pattern.Pattern)) globalSquads[pattern.Pattern] = pattern;
						break;
					}
				case "Formation":
					{
						Squad.Resource pattern = FormationPattern((XmlElement)node, spawnBounds);
						globalSquads[pattern.Pattern] = pattern;
						break;
					}
				case "KrinkleSet":
					{
						KrinkleSet.Info group = ReadGroup(node);
						globalGroups[group.Name] = group;
						break;
					}
			}
		}
	}

	static KrinkleSet.Info ReadGroup(XmlNode node)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(KrinkleSet.Info));
		using (XmlNodeReader reader = new XmlNodeReader(node))
			return (KrinkleSet.Info)serializer.Deserialize(reader);
	}

	/// <summary>
	/// A pattern from a procedural formation: &lt;Formation name shape count [alignment] [repetition]/&gt;
	/// laid out by the formation classes (shape spots, repetition, alignment in the spawn bounds).
	/// </summary>
	static Squad.Resource FormationPattern(XmlElement node, Bounds spawnBounds)
	{
		string name = node.GetAttribute("name");
		Formation.Data data = new Formation.Data();
		data.name = name;
		data.type = Formation.Type.Procedural;
		data.shape = Enum.Parse<Shape>(node.GetAttribute("shape"));
		data.alignment = ParseEnum(node, "alignment", Alignment.Center);
		data.repetition = ParseEnum(node, "repetition", Repetition.One);
		data.filling = Filling.Uniform;
		// The layout needs no prefabs; the squad names the krinkles.
		data.prefabs = new List<GameObject> { null, null, null };
		data.SpawnBounds = spawnBounds;
		data = data.Clone(ParseInt(node.GetAttribute("count")));
		globalFormations[name] = data;

		Squad.Resource resource = new Squad.Resource();
		resource.Pattern = name;
		foreach (Formation.Spot spot in Layout(data))
			resource.Positions.Add(new Vector2(spot.position.x - spawnBounds.center.x, spot.position.z));
		return resource;
	}

	/// <summary>The formation's spots: shape, filling, repetition and alignment in its spawn bounds.</summary>
	static List<Formation.Spot> Layout(Formation.Data data)
	{
		GameObject go = FormationFactory.Generate(data);
		ProceduralFormation formation = go.GetComponent<ProceduralFormation>();
		List<Formation.Spot> spots = formation.shape.Spots();
		formation.filling.FillOut(spots);
		spots = formation.repetition.Repeat(spots);
		formation.alignment.Align(spots);
		UnityEngine.Object.DestroyImmediate(go);
		return spots;
	}

	/// <summary>
	/// A squad on a procedural formation that names its filling (filling="Column", ...): the
	/// formation laid out with the squad's krinkle prefabs, each spot taking the krinkle that the
	/// filling gives it. The result is a "Custom" squad.
	/// </summary>
	static Squad.Resource Filled(Squad.Resource resource, string filling)
	{
		Formation.Data data = globalFormations[resource.Pattern].Clone();
		data.filling = Enum.Parse<Filling>(filling);
		data.prefabs = resource.Krinkles.ConvertAll(GameManager.GetKrinkle);

		Squad.Resource filled = new Squad.Resource();
		filled.Pattern = "Custom";
		filled.SpawnTime = resource.SpawnTime;
		foreach (Formation.Spot spot in Layout(data))
		{
			filled.Positions.Add(new Vector2(spot.position.x - data.SpawnBounds.center.x, spot.position.z));
			filled.Krinkles.Add(spot.prefab.name);
		}
		return filled;
	}

	/// <summary>Reads a stage; null when it has no data.</summary>
	public static StageInfo LoadStage(int index)
	{
		XmlDocument doc = LoadXml(StageResource(index));
		if (doc == null) return null;
		XmlElement root = doc.DocumentElement;

		StageInfo stage = new StageInfo();
		stage.id = index + 1;
		stage.minPoint2Star = ParseInt(root.GetAttribute("minPoint2Star"));
		stage.minPoint3Star = ParseInt(root.GetAttribute("minPoint3Star"));
		stage.noDmgBonus = ParseInt(root.GetAttribute("noDmgBonus"));
		stage.timeBetweenWaves = ParseFloat(root.GetAttribute("timeBetweenWaves"));
		stage.defaultLevel = ParseInt(root.GetAttribute("level"));

		XmlElement levels = root["Levels"];
		if (levels != null)
			foreach (XmlNode level in levels.ChildNodes)
				if (level is XmlElement e && e.Name == "Level")
					stage.levels[e.GetAttribute("krinkle")] = ParseInt(e.InnerText);

		XmlElement waves = root["Waves"];
		if (waves != null)
			foreach (XmlNode w in waves.ChildNodes)
				if (w is XmlElement we && we.Name == "Wave")
					stage.waves.Add(ReadWave(we));
		return stage;
	}

	static WaveInfo ReadWave(XmlElement node)
	{
		WaveInfo wave = new WaveInfo();
		XmlElement squads = node["Squads"];
		if (squads != null)
			foreach (XmlNode s in squads.ChildNodes)
				if (s is XmlElement se && se.Name == "Squad")
				{
					Squad.Resource squad = Squad.Resource.LoadSquadFromXml(se);
					string filling = se.GetAttribute("filling");
					wave.squads.Add(filling == "" ? squad : Filled(squad, filling));
				}

		XmlElement barrels = node["Barrels"];
		if (barrels != null)
			foreach (XmlNode b in barrels.ChildNodes)
				if (b is XmlElement be && be.Name == "Barrel")
					wave.barrels.Add(new BarrelInfo
					{
						content = be.GetAttribute("content"),
						spawnTime = ParseFloat(be.GetAttribute("spawnTime")),
						x = ParseFloat(be.GetAttribute("x")),
						z = ParseFloat(be.GetAttribute("z"))
					});
		return wave;
	}

	/// <summary>
	/// The resource ready for Squad.Create: a known pattern (or "Custom") and a krinkle name for
	/// every position (a shorter list is repeated). Null, with an error logged, when unusable.
	/// </summary>
	public static Squad.Resource Resolve(Squad.Resource resource)
	{
		if (resource == null || string.IsNullOrEmpty(resource.Pattern)) return null;
		List<Vector2> positions;
		if (resource.Pattern == "Custom") positions = resource.Positions;
		else
		{
			Squad.Resource pattern;
			if (!globalSquads.TryGetValue(resource.Pattern, out pattern))
			{
				Debug.LogError("[WaveManager] Unknown squad pattern " + resource.Pattern);
				return null;
			}
			positions = pattern.Positions;
		}
		if (resource.Krinkles.Count == 0)
		{
			Debug.LogError("[WaveManager] Squad without krinkles (pattern " + resource.Pattern + ")");
			return null;
		}
		if (resource.Krinkles.Count >= positions.Count) return resource;

		Squad.Resource full = new Squad.Resource();
		full.Pattern = resource.Pattern;
		full.SpawnTime = resource.SpawnTime;
		full.Positions = resource.Positions;
		for (int i = 0; i < positions.Count; i++) full.Krinkles.Add(resource.Krinkles[i % resource.Krinkles.Count]);
		return full;
	}

	/// <summary>The attribute's value; absent, the default the data's header names.</summary>
	static T ParseEnum<T>(XmlElement node, string name, T absent) where T : struct
	{
		return node.HasAttribute(name) ? Enum.Parse<T>(node.GetAttribute(name)) : absent;
	}

	static int ParseInt(string text)
	{
		return int.Parse(text, CultureInfo.InvariantCulture);
	}

	static float ParseFloat(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
