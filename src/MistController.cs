/*
 * Runs a timed poison mist for an undead boss and raises small undead minions inside it. On enable
 * it waits fartTimer seconds. CastMist then spawns the cloud effect, and 1.4 seconds later
 * EnableCollider raises the first wave and turns on the trigger collider. After that, Update
 * raises a new wave every spawnRate seconds. The mist ends when mistDuration passes, when the boss
 * dies, or when Air attacks hit it mistHealth times; each of these goes through MistFXOff, which
 * disables this component, so OnDisable follows. Minions are kept in spawnedMinions until
 * KillAllMinions or OnDestroy removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class MistController : MonoBehaviour {
	public Krinkle krinkle;
	public GameObject MistFX;
	public GameObject miniUndead;
	public UndeadAI ai;
	public SoundPlayOnEvent SoundPlayOnEvent;
	/// <summary>
	/// Number of Air attack hits the mist takes before it ends, counted in damage.
	/// </summary>
	public int mistHealth;
	public float mistDuration;
	/// <summary>
	/// Seconds between enabling the component and casting the mist.
	/// </summary>
	public float fartTimer;
	
	private int damage;
	private List<GameObject> spawnedMinions = new List<GameObject>();
	private int krinkleAmmount;
	private float spawnTimer;
	private float spawnRate;
	
	private float timer;
	private float radius;
	private GameObject currentMist;
	private ParticleSystem GasFX;
	private bool mistDead;
	private bool mistOn;
	void Awake () 
	{
		// Spawn positions are drawn within this radius, read once here.
		radius = GetComponent<SphereCollider>().radius;
		spawnRate = ai.CurrentParameters.mistMinionsSpawnRate;
	}
	
	void OnEnable () 
	{
		timer = 0f;
		damage = 0;
		mistDead = false;
		Invoke("CastMist", fartTimer);
	}

	void Update()
	{
		timer += Time.deltaTime;
		spawnTimer += Time.deltaTime;
		// The mistOn and !mistDead checks stop this from firing before the cast or again after the
		// mist has ended.
		if(timer > mistDuration && mistOn && !mistDead) DisableMist();

		if (ai.health.dead) 
		{
			if (IsInvoking()) CancelInvoke();
			DisableMist();
		}
		if (mistOn && spawnTimer >= spawnRate) 
		{
			// The rate is re-read each time a wave is due, so a new value governs the interval
			// after this wave.
			spawnRate = ai.CurrentParameters.mistMinionsSpawnRate;
			DrawKrinklesPosition();
		}
	}

	void OnTriggerEnter(Collider hit)
	{
		Attack hitAttack = hit.GetComponent<Attack>();
		if(hitAttack && hitAttack.damage.type == Element.Air) WindHit();
	}
	
	void DrawKrinklesPosition()
	{
		spawnTimer = 0f;
		List<Vector3> listOfKrinklesPosition = new List<Vector3>();
		krinkleAmmount = ai.CurrentParameters.mistMinionsNumber;
		bool isFinished = false;
		do 
		{
			// Rejection sampling: draw a point in the circle, discard it if it lies in the
			// forbidden strip or within 0.9 of a point already kept, and repeat until
			// mistMinionsNumber points are kept.
			Vector2 randPos2D = Random.insideUnitCircle * radius;
			if(InForbiddenRange(randPos2D)) continue;
			// The 2D y becomes the local z offset, and SpawnKrinkles adds this object's position
			// to it.
			Vector3 randPos3D = new Vector3(randPos2D.x, 0, randPos2D.y);

			if(listOfKrinklesPosition != null && listOfKrinklesPosition.Count > 0)
			{
				bool positionIsOk = true;
				foreach(Vector3 existingPos in listOfKrinklesPosition)
				{
					float distance = Vector3.Distance(randPos3D, existingPos);
					if(distance < 0.9f)
					{
						positionIsOk = false;
						break;
					}
				}
				if(!positionIsOk) continue;
			}
			listOfKrinklesPosition.Add(randPos3D);
			if(listOfKrinklesPosition.Count == krinkleAmmount) isFinished = true;

		} while(isFinished == false);
		SpawnKrinkles(listOfKrinklesPosition);
	}

	void SpawnKrinkles(List<Vector3> krinkleSpawnPointList)
	{
		SoundFXManager.Play("Undead_Mist_Raise", false);
		foreach(Vector3 spawnPoint in krinkleSpawnPointList)
		{
			GameObject minion = Instantiate(miniUndead, spawnPoint + transform.position, miniUndead.transform.localRotation) as GameObject;
			minion.GetComponent<Krinkle>().Init(0);
			// Kept so KillAllMinions can remove them after the mist is gone.
			spawnedMinions.Add(minion);
		}
	}

	/// <summary>
	/// Returns true for points inside the band |x| &lt; 1, y &lt; 1, and those points are
	/// rejected.
	/// </summary>
	bool InForbiddenRange(Vector2 pos2D)
	{
		bool inRange = false;
		if(pos2D.x < 1 && pos2D.x > -1 && pos2D.y < 1) inRange = true;
		return inRange;
	}
	
	void OnDisable()
	{
		mistOn = false;
		MistFXOff();
		if(IsInvoking()) CancelInvoke();
	}
	
	void OnDestroy()
	{
		KillAllMinions();
	}
	
	public void DisableMist() 
	{
		mistDead = true;
		MistFXOff();
	}
	
	void WindHit()
	{
		damage++;
		// Each hit halves the cloud's emission. For example, with mistHealth 3 the first two hits
		// leave a half and then a quarter of the rate, and the third hit ends the mist.
		GasFX.emissionRate *= 0.5f;
		if (damage >= mistHealth) DisableMist();
	}

	void CastMist()
	{
		mistOn = true;
		currentMist = Instantiate(MistFX, transform.position, transform.rotation) as GameObject;
		currentMist.transform.parent = transform;
		// WindHit scales the emission of this PoisonCloud child.
		GasFX = currentMist.transform.FindChild("PoisonCloud").GetComponent<ParticleSystem>();
		Invoke("EnableCollider", 1.4f);
	}
	
	void EnableCollider()
	{
		DrawKrinklesPosition();
		GetComponent<SphereCollider>().enabled = true;
	}
	
	void MistFXOff()
	{
		GasFX = null;
		if (currentMist != null) Destroy(currentMist.gameObject);
		GetComponent<SphereCollider>().enabled = false;
		// Resets the boss's mist state here, so every way of ending the mist leaves the boss in
		// the same state.
		ai.LastMistTime = 0;
		ai.MistEnable = false;
		// Disabling the component triggers OnDisable, which clears mistOn and cancels pending
		// invokes.
		this.enabled = false;
	}
	
	public void KillAllMinions()
	{
		if (spawnedMinions == null) return;
		
		foreach (GameObject child in spawnedMinions)
		{
			// Unity's null check skips minions that were already destroyed elsewhere.
			if(child) Destroy(child);
		}
		spawnedMinions = new List<GameObject>();
	}
}
