/*
 * Pools objects by prefab. Awake fills each ObjectCache with inactive copies under cacheStorage.
 * Spawn hands out a pooled copy under inUseStorage and marks it true in activeCachedObjects;
 * Destroy moves such a copy back to cacheStorage and marks it false. Prefabs without a cache are
 * instantiated and later destroyed for real. The static methods reach the pool through Instance,
 * which falls back to a scene search. Clean sends every pooled object and every child of
 * inUseStorage through Destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour {
	
	public Transform cacheStorage;
	public Transform inUseStorage;
	
	public List<ObjectCache> caches;
	
	/// <summary>
	/// Keys are pooled objects that have been spawned at least once, and true means the object is
	/// currently handed out. Destroy uses key membership to choose between pooling and real
	/// destruction.
	/// </summary>
	public Dictionary<GameObject, bool> activeCachedObjects;
	
	static private Spawner _instance;
	
	static private Spawner Instance {
		get {
			if(!_instance)
				_instance = (Spawner)FindObjectOfType(typeof(Spawner));
			return _instance;
		}
	}
	
	private void Awake () {
		_instance = this;
		int totalCache = 0;
		for(int i = 0; i < caches.Count; i++){
			caches[i].Initialize(cacheStorage);
			totalCache += caches[i].cacheSize;
		}
		activeCachedObjects = new Dictionary<GameObject, bool>();
	}
	
	static public List<GameObject> All(GameObject prefab) {
		ObjectCache cache = null;
		
		if(Instance) {
			for(int i = 0; i < Instance.caches.Count; i++){
				// The loop has no break, so if two caches share a prefab, the last one in the list
				// is used.
				if(Instance.caches[i].prefab == prefab) {
					cache = Instance.caches[i];
				}
			}
		}
		
		// Returns null, not an empty list, when the prefab has no cache or there is no Spawner.
		if (cache == null)
			return null;
		
		return cache.All();
	}
	
	static public List<GameObject> All() {
		List<GameObject> result = new List<GameObject>();
		if(Instance) {
			foreach(Transform child in Instance.inUseStorage) {
				result.Add(child.gameObject);
			}
		}
		
		return result;
	}
	
	static public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
		ObjectCache cache = null;
		
		if(Instance) {
			for(int i = 0; i < Instance.caches.Count; i++){
				if(Instance.caches[i].prefab == prefab) {
					cache = Instance.caches[i];
				}
			}
		}
		
		if(cache == null) {
			// An uncached prefab never enters activeCachedObjects, so Spawner.Destroy destroys it
			// for real.
			GameObject result = (GameObject)GameObject.Instantiate(prefab, position, rotation);
			if(Instance) result.transform.parent = Instance.inUseStorage;
			return result;
		}
		
		GameObject obj = cache.GetNextObjectInCache();
		obj.transform.parent = Instance.inUseStorage;
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.SetActive(cache.activateOnSpawn);
		Instance.activeCachedObjects[obj] = true;
		return obj;
	}
	
	static public void Destroy(GameObject objectToDestroy){
		if(Instance && Instance.activeCachedObjects.ContainsKey(objectToDestroy)) {
			objectToDestroy.transform.parent = Instance.cacheStorage;
			objectToDestroy.SetActive(false);
			Instance.activeCachedObjects[objectToDestroy] = false;
		} else {
			objectToDestroy.transform.parent = null;
			Object.Destroy(objectToDestroy);
		}
	}
	
	static public void Clean() {
		if(!Instance) return;
		
		List<GameObject> els = new List<GameObject>();
		foreach(KeyValuePair<GameObject, bool> el in Instance.activeCachedObjects)
			els.Add(el.Key);
		
		// The keys are copied first because Destroy writes to activeCachedObjects, and a
		// dictionary may not change while it is being enumerated.
		els.ForEach(delegate(GameObject go){ Destroy(go); });
		
		els = new List<GameObject>();
		foreach(Transform child in Instance.inUseStorage)
			els.Add(child.gameObject);
		
		// The children are copied too, since Destroy reparents each one out of inUseStorage during
		// the loop.
		els.ForEach(delegate(GameObject child) { Destroy(child); });
	}
	
	[System.Serializable]
	public class ObjectCache {
		public GameObject prefab;
		/// <summary>
		/// This is also the modulus for cacheIndex, so it must be above zero whenever
		/// GetNextObjectInCache runs.
		/// </summary>
		public int cacheSize = 10;
		public bool activateOnSpawn;
		
		private List<GameObject> objects;
		private int cacheIndex;
		
		public void Initialize(Transform parent) {
			objects = new List<GameObject>();
			for(int i = 0; i < cacheSize; i++) {
				GameObject newObject = (GameObject)GameObject.Instantiate(prefab);
				newObject.transform.parent = parent;
				newObject.SetActive(false);
				// Appending the index gives each pooled copy a distinct name.
				newObject.name += i;
				objects.Add(newObject);
			}
		}
		
		public List<GameObject> All() {
			return objects;
		}
		
		/// <summary>
		/// Checks up to cacheSize slots from cacheIndex for an object that is neither active nor
		/// handed out (one spawned inactive is still in use). If none is free, the last slot
		/// checked is recycled.
		/// </summary>
		public GameObject GetNextObjectInCache() {
			GameObject result = null;
			bool inUse = false;
			for(int i = 0; i < cacheSize; i++) {
				result = objects[cacheIndex];
				inUse = result.activeSelf || (Instance.activeCachedObjects.ContainsKey(result) && Instance.activeCachedObjects[result]);
				if(!inUse) break;
				cacheIndex = (cacheIndex+1)%cacheSize;
			}
			
			if(inUse) { Debug.LogWarning("Spawn of " + prefab.name + " exceeds cache size of " + cacheSize + "! Reusing already active object.", result); Spawner.Destroy(result); }
			// Example with cacheSize 3 and cacheIndex 1: if slot 1 is busy and slot 2 is free,
			// slot 2 is returned and the index ends at 0. If all slots are busy, slots 1, 2 and 0
			// are checked in turn. Slot 0 then goes through Spawner.Destroy and is reused, and the
			// index ends at 2.
			cacheIndex = (cacheIndex+1)%cacheSize;
			return result;
		}
	}
}
