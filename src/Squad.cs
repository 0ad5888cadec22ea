/*
 * Builds a squad of Krinkles from XML data, spawns them when the component is enabled, and tracks
 * them until they are gone. Create adds the component disabled under a wave and, given a resource,
 * Restore fills the spots. Spot positions come from the resource itself or from a named global
 * pattern, and group names are swapped for a random member type. OnEnable spawns one Krinkle per
 * spot, sends a random subset up through underground spawners, then gives an impulse to the rest.
 * Krinkles report back through OnKrinkleSpawn and OnKrinkleDeath, and when the member list empties
 * the squad disables itself and tells its wave.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Squad : MonoBehaviour
{
	[System.Serializable]
	public class Spot
	{
		/// <summary>
		/// Looked up through GameManager.GetKrinkle, and the position is an offset from the
		/// spawn-bounds centre.
		/// </summary>
		public string krinkle;
		public Vector3 position;

		public Spot(Vector3 position, string krinkle)
		{
			this.krinkle = krinkle;
			this.position = position;
		}
	}
	
	/// <summary>
	/// A resource with this pattern supplies its own positions instead of using a global pattern.
	/// </summary>
	private static string CUSTOM = "Custom";
	
	public List<Spot> spots;
	
	private float spawnTime;
		
	public float SpawnTime 
	{
		get 
		{
			return spawnTime;
		}
	}
	
	private List<GameObject> members;
	
	private Wave wave;
	
	/// <summary>
	/// OnEnable fills this with members that rose from an underground spawner and with Undead, King
	/// and Robot types, and the parameterless catapult methods skip them.
	/// </summary>
	private List<GameObject> ObjectsThatCannotBeCatapulted = new List<GameObject>();
	
	void Awake() 
	{
		spots = new List<Spot>();
		// AddComponent runs Awake first, so spots exists before Restore fills it, and OnEnable,
		// which does the spawning, waits until something enables the squad.
		enabled = false;
	}
	
	void OnEnable() 
	{
		ObjectsThatCannotBeCatapulted.Clear();
		
		members = new List<GameObject>();
		// Picks distinct random spot indices, at most min(ready spawners, spots.Count). With 5
		// spots and 2 ready spawners, two different indices in 0..4 are chosen. The cap keeps the
		// retry loop finite because an unused index always remains.
		List<int> randomNumberToUseWhole = new List<int>();
		int count = SpawnerWholeFromUnderground.CountTotalReadyWholes();
		for(int i=0; i < count; i++)
		{
			if(randomNumberToUseWhole.Count >= count)
				break;
			
			if(randomNumberToUseWhole.Count >= spots.Count)
				break;
			
			int random = Random.Range(0, spots.Count);
			
			while(randomNumberToUseWhole.Contains(random))
			{
				random = Random.Range(0, spots.Count);
			}
			
			randomNumberToUseWhole.Add(random);
		}
		
		// idx only advances for spots whose prefab was found, so the chosen indices count those
		// spots, not raw list positions.
		int idx = 0;
		
		foreach(Spot spot in spots) 
		{			
			GameObject pref = GameManager.GetKrinkle(spot.krinkle);
			
			if(pref == null)
				continue;

			Vector3 spawnPos = SpawnPosition(spot.position);
			
			SpawnerWholeFromUnderground whole = null;
			
			if(randomNumberToUseWhole.Contains(idx))
			{
				whole = SpawnerWholeFromUnderground.GetNextSpawnerWhole();
			}
			
			idx++;
				
			if(whole != null)
			{
				// The spawner supplies its own position and updates its state, replacing the
				// bounds-based position.
				spawnPos = whole.GetPositionToSpawnAndSetState();
			}
			
			
			GameObject krinkle = Spawner.Spawn(pref, spawnPos, Quaternion.identity);
			
			members.Add(krinkle);

			if(whole != null || pref.GetComponent<Krinkle>().type == Krinkle.EnumType.Undead || pref.GetComponent<Krinkle>().type == Krinkle.EnumType.King || pref.GetComponent<Krinkle>().type == Krinkle.EnumType.Robot)
			{
				ObjectsThatCannotBeCatapulted.Add(krinkle);
			}
			
			krinkle.SetActive(true);
			
		
			Krinkle script = krinkle.GetComponent<Krinkle>();
			if(script)
			{
				script.Init(this);
			}
			
			wave.AddSpawnedKrinkles(krinkle);
				
		}
		
		// The forest stage uses a steeper angle (295° against 315°) and a stronger impulse (15.5
		// against 13.5).
		if(LevelManager.IsForestStage)
		{
			CatapultKingSquad();
		}
		else
		{
			CatapultSquad();
		}
	}
	
	public int GetLevel(string type) 
	{
		return wave.GetLevel(type);
	}
	
	/// <summary>
	/// Destroys every tracked object outright without notifying the wave, then starts an empty
	/// list.
	/// </summary>
	public void Destroy() 
	{
		if(members == null) return;
		foreach(GameObject member in members) 
		{
			if(member)
			Destroy(member);
		}
		members = new List<GameObject>();
	}

	/// <summary>
	/// Leaves Robot, Undead and King members alive and terminates the rest through their Health.
	/// The list is cleared either way, so the skipped members are no longer tracked.
	/// </summary>
	public void Terminate() 
	{
		if(members == null) return;
		foreach(GameObject member in members) 
		{
			Krinkle k = member.GetComponentInChildren<Krinkle>();
			
			if(k == null)
			{
				continue;
			}
			
			if(k.type == Krinkle.EnumType.Robot || k.type == Krinkle.EnumType.Undead || k.type == Krinkle.EnumType.King)
			{
				continue;
			}
			
			member.GetComponentInChildren<Health>().Terminate();

		}
		members = new List<GameObject>();
	}
	
	/// <summary>
	/// Unlike Terminate, Robot, Undead and King members are removed through Spawner.Destroy and not
	/// left alive.
	/// </summary>
	public void Reset()
	{
		if(members == null) return;
		
		foreach(GameObject member in members) 
		{
			Krinkle k = member.GetComponentInChildren<Krinkle>();
			
			if(k == null)
			{
				continue;
			}
			
			if(k.type == Krinkle.EnumType.Robot || k.type == Krinkle.EnumType.Undead || k.type == Krinkle.EnumType.King)
			{
				Spawner.Destroy(member);
				continue;
			}
			
			member.GetComponentInChildren<Health>().Terminate();

		}
		members = new List<GameObject>();
	}

	public void OnKrinkleSpawn(GameObject member) 
	{
		if(!members.Contains(member)) 
		{
			members.Add(member);
		}
	}
	
	/// <summary>
	/// Only the removal that empties the list disables the squad and reports it finished to the
	/// wave.
	/// </summary>
	public void OnKrinkleDeath(GameObject member) 
	{
		members.Remove(member);
		if(members.Count > 0) 
		{
			return;
		}
		enabled = false;
		wave.SquadFinished();
	}

	private Vector3 SpawnPosition(Vector3 position) 
	{
		// Example: a centre of (0,0,10) and an offset of (2,0,3) give (2,1,13), raised one unit
		// above the bounds.
		return GameManager.SpawnBounds.center + position + new Vector3(0f, 1f, 0f);
	}
	
	#region Restore
	
	void Restore(Wave wave, Resource resource) {
		this.wave = wave;
		List<Vector2> positionList;
		List<string> krinkleList;
        // In both branches the Krinkle names come from this resource, and only the positions may
        // come from the global pattern.
        if (resource.Pattern == CUSTOM) {
            positionList = resource.Positions;
            krinkleList = resource.Krinkles;
        } else {
            Squad.Resource pattern = WaveManager.GlobalSquads[resource.Pattern];
            positionList = pattern.Positions;
            krinkleList = resource.Krinkles;
        }
		// Indexes krinkleList with the position index, so it needs at least as many entries as
		// there are positions.
		for (int i = 0; i < positionList.Count; i++) {
			Vector2 position = positionList[i];
			string krinkle = krinkleList[i];
			// A name that matches a global group is replaced by one of its elements. The upper
			// bound of Random.Range is exclusive, so any index is valid.
			if (WaveManager.GlobalGroups.ContainsKey(krinkle)) {
				List<string> types = WaveManager.GlobalGroups[krinkle].Elements;
				krinkle = types[Random.Range(0, types.Count)];
			}
			// The 2D y value becomes z, which places the spot on the ground plane.
			spots.Add(new Squad.Spot(new Vector3(position.x, 0f, position.y), krinkle));
		}
		spawnTime = resource.SpawnTime;
	}
	
	// Create a squad.
	public static Squad Create(Wave wave, string name) 
	{
		return Create (wave, name, null);
	}
	// Create a squad.
	public static Squad Create(Wave wave, string name, Squad.Resource resource) 
	{
		GameObject instance = new GameObject(name);
		instance.transform.parent = wave.transform;
		Squad squad = instance.AddComponent<Squad>();
		squad.enabled = false;
		
		if (resource != null) 
		{
			squad.Restore(wave, resource);
		} 
		return squad;
	}
	
	#endregion
	
	#region Catapult Krinkles
	private void CatapultSquad()
	{
		foreach(GameObject obj in members)
		{
			if(ObjectsThatCannotBeCatapulted.Contains(obj))
				continue;
			
			CatapultRigidBody(obj);
		}
	}
	
	/// <summary>
	/// Unlike the parameterless overload, this one pushes every member and ignores the exclusion
	/// list.
	/// </summary>
	private void CatapultSquad(float p_Angle, float p_intensity)
	{
		foreach(GameObject obj in members)
		{
			CatapultRigidBody(obj, p_Angle, p_intensity);
		}
	}
	
	private void CatapultRigidBody(GameObject p_object)
	{
		CatapultRigidBody(p_object, 315f, 13.5f);
	}
	
	private void CatapultRigidBody(GameObject p_object, float p_Angle, float p_intensity)
	{
		// Rotating forward about x by 315° (-45°) tilts it to (0, 0.707, 0.707). An intensity of
		// 13.5 gives an impulse of about (0, 9.5, 9.5), up and forward.
		p_object.GetComponent<Rigidbody>().AddForce(Quaternion.Euler(p_Angle, 0f, 0f) * Vector3.forward * p_intensity, ForceMode.Impulse);
	}
	
	private void CatapultKingSquad()
	{
		foreach(GameObject obj in members)
		{
			if(ObjectsThatCannotBeCatapulted.Contains(obj))
				continue;
			
			CatapultKingStageKrinkles(obj, 295f, 15.5f);
		}
	}
	
	private void CatapultKingStageKrinkles(GameObject p_object, float p_Angle, float p_intensity)
	{
		// At 295° (-65°) the direction is about (0, 0.906, 0.423), so the impulse is steeper than
		// the default one.
		p_object.GetComponent<Rigidbody>().AddForce(Quaternion.Euler(p_Angle, 0f, 0f) * Vector3.forward * p_intensity, ForceMode.Impulse);
	}
	#endregion
	
	[XmlType(TypeName = "Squad")]
	public class Resource
	{
	    [XmlAttribute("pattern")]
	    public string Pattern;

	    [XmlAttribute("spawnTime")]
	    public float SpawnTime;

	    [XmlArrayItem(ElementName = "Krinkle")]
	    public List<string> Krinkles = new List<string>();    

	    [XmlArrayItem(ElementName = "Position")]
	    public List<Vector2> Positions = new List<Vector2>();
	    
	    /// <summary>
	    /// Any exception, such as a missing attribute, is logged, and the partly filled resource is
	    /// still returned. Each Positions child needs x and y child elements, and each Krinkles
	    /// child contributes its inner XML as a name.
	    /// </summary>
	    public static Resource LoadSquadFromXml(System.Xml.XmlNode node) 
		{
			Resource resource = new Resource();
			
			try {
				resource.Pattern = node.Attributes["pattern"].Value;
				// The XML writes decimal points whatever the device's culture.
				resource.SpawnTime = System.Convert.ToSingle(node.Attributes["spawnTime"].Value, System.Globalization.CultureInfo.InvariantCulture);
				
				System.Xml.XmlNode krinkles = node["Krinkles"];
				if(krinkles != null)
				{
					System.Xml.XmlNodeList krinkleList = krinkles.ChildNodes;
					for (int i = 0; i < krinkleList.Count; i ++) 
					{
						resource.Krinkles.Add(krinkleList[i].InnerXml);
					}
				}
				
				System.Xml.XmlNode positions = node["Positions"];
				if(positions != null)
				{
					System.Xml.XmlNodeList positionList = positions.ChildNodes;
					for (int i = 0; i < positionList.Count; i ++) 
					{	
						float x = System.Convert.ToSingle(positionList[i]["x"].InnerXml, System.Globalization.CultureInfo.InvariantCulture);
						float y = System.Convert.ToSingle(positionList[i]["y"].InnerXml, System.Globalization.CultureInfo.InvariantCulture);
						resource.Positions.Add(new Vector2(x, y));
					}
				}
			} catch (System.Exception e) {
				Debug.LogWarning("[Squad.Resource:LoadSquadFromXml] Error on loading data. Message: " + e.Message);
			}
			
			return resource;
		}
	}
}
