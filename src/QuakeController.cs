/*
 * Lays a row of earthquake objects for a king boss. On enable it triggers the environment quake
 * and reads the count and the castle damage from the parent KingAI. After quakeTimer seconds,
 * DrawPivotPosition spawns the row. Each quake reports back through QuakeDestroyed, which stops
 * vibration once none remain, and OnDestroy removes any quakes still alive.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuakeController : MonoBehaviour {
	KingAI ai;
	List<GameObject> quakes = new List<GameObject>();
	public GameObject quakePrefab;
	public float quakeTimer;
	public float width = 1.25f;

	Vector3 pivot;
	int quakeAmount;
	float damageOnCastle;
	
	void Awake () 
	{
		ai = transform.parent.GetComponent<KingAI>();
	}
	
	void OnEnable () 
	{
		Environment.CastEarthquake(ai.QuakeLeavesAmount);
		quakeAmount = ai.QuakeAmountByWave;
		damageOnCastle = ai.QuakeDamagePerUnity;

		Invoke("DrawPivotPosition", quakeTimer);
	}

	void DrawPivotPosition()
	{
		pivot = ai.transform.position;

		float randomX = Random.Range(-2f, 2f);
		pivot.x = randomX;

		float reducer = 0;
		if(quakeAmount > 1)
			reducer = width*((quakeAmount*0.5f) - 0.5f);
		pivot.x -= reducer;

		for (int i = 0; i < quakeAmount; i++) 
		{
			GameObject quake = Instantiate(quakePrefab, pivot, quakePrefab.transform.localRotation) as GameObject;
			quake.GetComponent<KingEarthquakeUnity>().damageOnCastle = damageOnCastle;
			quake.GetComponent<KingEarthquakeUnity>().quakeController = this;
			pivot.x += width;
			quakes.Add(quake);
		}
	}

	public void QuakeDestroyed(GameObject obj)
	{
		quakes.Remove(obj);
		if(quakes.Count == 0) Vibration.VibrateOff();
	}

	void OnDestroy()
	{
		if(quakes != null && quakes.Count > 0) 
		{
			foreach(GameObject quake in quakes)
			{
				Destroy(quake);
			}
		}
	}
}
