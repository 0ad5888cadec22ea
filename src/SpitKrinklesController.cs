/*
 * Makes a king boss spit a group of krinkles. On enable it stops the boss's motor, asks KingAI for
 * three types and their counts, and turns them into a prefab list. After launchTime it draws
 * spaced positions. SpawnKrinkles builds a thrower object and parents each krinkle to it at its
 * offset. It then moves the thrower to spawnPoint and enables its KrinkleThrowerController.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpitKrinklesController : MonoBehaviour {
	public Krinkle krinkle;
	public MovementMotor motor;
	public Transform spawnPoint;
	/// <summary>
	/// Maps each SpitKrinkleType to a prefab. ToDictionary in Awake throws if a type appears twice.
	/// </summary>
	public List<KrinkleByType> krinkleList;
	public GameObject throwerController;
	
	KingAI ai;
	List<GameObject> prefabs;
	Dictionary <SpitKrinkleType, GameObject> prefabsDictionary;
	List<SpitKrinkleType> listType = new List<SpitKrinkleType>();
	List<int> listAmount = new List<int>();
	int krinkleAmmount;

	/// <summary>
	/// Minimum gap between drawn positions; radius below is the circle they are drawn in.
	/// </summary>
	public float distanceBetweenEnemies = 0.9f;
	public float launchTime = 0.5f;
	public float radius = 2f;

	[System.Serializable]
	public class KrinkleByType
	{
		public SpitKrinkleType krinkleType;
		public GameObject krinklePrefab;
	}

	void Awake()
	{
		ai = transform.parent.GetComponentInChildren<KingAI>();
		prefabsDictionary = krinkleList.ToDictionary(key => key.krinkleType, val => val.krinklePrefab);
	}

	void OnEnable () 
	{
		motor.movementDirection = Vector3.zero;
        // listType is filled through ref and listAmount is returned. KrinklesToSpawn indexes both
        // from 0 to 2.
        listAmount = ai.GetKrinklesAmount(ref listType);
		prefabs = KrinklesToSpawn();
		Invoke("DrawKrinklesPosition" , launchTime);
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Same rejection sampling as the mist: points inside a circle of the given radius, spaced at
	/// least distanceBetweenEnemies apart. After 1000 rejected points the rest are taken as drawn,
	/// so a crowded radius still ends.
	/// </summary>
	void DrawKrinklesPosition()
	{
		List<Vector3> listOfKrinklesPosition = new List<Vector3>(); 
		krinkleAmmount = prefabs.Count;
		bool isFinished = false;
		int rejected = 0;
		do 
		{
			Vector2 randPos2D = Random.insideUnitCircle * radius;
			Vector3 randPos3D = new Vector3(randPos2D.x, 0, randPos2D.y);

			if(listOfKrinklesPosition != null && listOfKrinklesPosition.Count > 0)
			{
				bool positionIsOk = true;
				foreach(Vector3 existingPos in listOfKrinklesPosition)
				{
					float distance = Vector3.Distance(randPos3D, existingPos);
					if(distance < distanceBetweenEnemies)
					{
						positionIsOk = false;
						break;
					}
				}
				// rejected counts across the whole draw, not per point, so once 1000 draws have
				// been rejected, every later point is kept without the spacing check.
				if(!positionIsOk && ++rejected < 1000) continue;
			}
			listOfKrinklesPosition.Add(randPos3D);
			// The first point is always kept. With an empty prefab list one point is still drawn,
			// and >= ends the loop after it.
			if(listOfKrinklesPosition.Count >= krinkleAmmount) isFinished = true;

		} while(isFinished == false);
		SpawnKrinkles(listOfKrinklesPosition);
		SoundFXManager.Play("King_Spit", false);
	}

	void SpawnKrinkles(List<Vector3> krinkleSpawnPointList)
	{
		// Each krinkle starts at the thrower prefab's local position plus its drawn offset.
		Vector3 spawnerPosition = throwerController.transform.localPosition;

		GameObject throwerControllerObj =
			Instantiate(throwerController, 
						spawnerPosition, 
						throwerController.transform.localRotation) as GameObject;
		
		for(int i = 0; i < krinkleAmmount; i++)
		{
		    GameObject kringi =
				Instantiate(prefabs[i], 
							spawnerPosition + krinkleSpawnPointList[i],
							prefabs[i].transform.localRotation) as GameObject;
			
			// Parenting happens before the thrower moves to spawnPoint, so every krinkle moves
			// with it and keeps its offset.
			kringi.transform.parent = throwerControllerObj.transform;
			kringi.GetComponent<Krinkle>().Init(0);
			ai.AddChildOnList(kringi);
			kringi.GetComponent<MovementMotor>().enabled = false;
			kringi.GetComponent<Krinkle>().krinkleAI.CastRay = true;

			// Life and MaxLife are taken from the third entry of the krinkle's healths array.
			kringi.GetComponent<Health>().Life = kringi.GetComponent<Health>().healths[2].life;
			kringi.GetComponent<Health>().MaxLife = kringi.GetComponent<Health>().healths[2].maxLife;

            // Kinematic, so physics does not move the krinkle while the thrower carries it.
            kringi.GetComponent<Rigidbody>().isKinematic = true;
		}
		
		throwerControllerObj.transform.position = spawnPoint.position;

		throwerControllerObj.GetComponent<KrinkleThrowerController>().enabled = true;
	}

	List<GameObject> KrinklesToSpawn()
	{
		List<GameObject> prefabList = new List<GameObject>();

		// For example, counts 2, 1, 0 for types A, B, C give the list A, A, B. A type missing from
		// the dictionary throws KeyNotFoundException.
		for(int i = 0; i < listAmount[0]; i++)
			prefabList.Add(prefabsDictionary[listType[0]]);
		for(int i = 0; i < listAmount[1]; i++)
			prefabList.Add(prefabsDictionary[listType[1]]);
		for(int i = 0; i < listAmount[2]; i++)
			prefabList.Add(prefabsDictionary[listType[2]]);
		return prefabList;
	}
}
