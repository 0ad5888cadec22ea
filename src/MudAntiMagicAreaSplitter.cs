/*
 * Keeps mud strips along the x axis and cuts them wherever an anti-earth anti-magic area lies in
 * the same z row. mudInit registers one MudInstance per collider object and raycasts along that
 * row once to collect the blocking areas as sorted x ranges. mudSetSize subtracts those ranges
 * from the span from.x..to.x and spawns, moves or destroys one mesh and one trail object for each
 * remaining piece. mudDestroyOnTimeout starts the cast animation and sets a timeout that Update
 * counts down each frame, after which the pieces are destroyed and the entry is dropped. Calls for
 * a collider that was never initialised are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class MudAntiMagicAreaSplitter : MonoBehaviour
{

    /// <summary>
    /// Holds the spawned pieces of one mud; mesh[i] and trail[i] belong to the same piece i, so
    /// both lists are grown and shrunk together.
    /// </summary>
    [Serializable]
    public class MudInstance {
        public GameObject mudPrefab;
        public GameObject mudTrailPrefab;
        public List<Transform> mesh = new List<Transform>();
        public List<Transform> trail = new List<Transform>();
        public Vector3 from;
        public Vector3 to;
        /// <summary>
        /// Acts as no timeout until mudDestroyOnTimeout sets a real value, though Update still
        /// counts it down every frame.
        /// </summary>
        public float timeoutSec = 999999;
        /// <summary>
        /// Blocking x ranges are captured once in the constructor and never refreshed, so later
        /// resizes cut around the same areas.
        /// </summary>
        public List<Range> antimagicAreamudRange;
        public MudInstance(GameObject mudPrefab, GameObject mudTrailPrefab, List<Range> mudRange) {
            this.mudPrefab = mudPrefab;
            this.mudTrailPrefab = mudTrailPrefab;
            this.antimagicAreamudRange = mudRange;
        }
        public void PlayAnimations() {
            foreach(Transform m in mesh) {
                // Uses the from and to stored by the last scaleAndPosition call; e.g. from.x 2,
                // to.x 8 and LengthMax 10 give (8-2-1)/10 = 0.5.
                m.gameObject.GetComponent<AdjustParticle>().Cast((to.x - from.x -1.0f)/Mud.Instance.LengthMax);
            }
        }
        public void Destroy() {
            foreach(Transform m in mesh) {
                // Unity's overloaded null check also skips objects that were already destroyed
                // elsewhere.
                if(m != null) Spawner.Destroy(m.gameObject);
            }
            foreach(Transform m in trail) {
                if(m != null) Spawner.Destroy(m.gameObject);
            }
            mesh.Clear();
            trail.Clear();
        }
        public void Update(float deltaTimeSec) {
            timeoutSec -= deltaTimeSec;
            // Once expired, Destroy runs on each further call, but the splitter removes the entry
            // in the same frame through IsToBeRemoved.
            if(timeoutSec < 0) {
                Destroy();
            }
        }
        public bool IsToBeRemoved() {
            return timeoutSec < 0;
        }
        public void scaleAndPosition(Vector3 from, Vector3 to, Vector3 scale) { 
            
            List<Range> ranges = new List<Range>();
            ranges.Add(new Range(from.x, to.x));
            // Example: span 0..10 minus a blocker 3..5 leaves 0..3 and 5..10, giving meshes
            // centred at 1.5 and 7.5 with x scales 3 and 5.
            ranges = Range.subtract_reverse(ranges, this.antimagicAreamudRange );
            for(int i = 0; i < ranges.Count; i++) {
                // Pieces past those already spawned get new objects; existing ones are reused by
                // index, so a resize does not respawn them.
                if(i >= mesh.Count) {     
                    trail.Add(Spawner.Spawn(mudTrailPrefab, new Vector3(ranges[i].x1-0.5f, from.y, from.z), mudTrailPrefab.transform.rotation).transform);
                    mesh.Add(Spawner.Spawn(mudPrefab, new Vector3((ranges[i].x1+ranges[i].x2)*.5f, from.y, from.z), mudPrefab.transform.rotation).transform);
                    float xscale = (ranges[i].x2 - ranges[i].x1);
                    Vector3 newscale = new Vector3(xscale, 1.0f, scale.z);
                    this.mesh[i].localScale = newscale;
                } else {
                     
                    this.trail[i].position = new Vector3(ranges[i].x2, from.y, from.z);
                    this.mesh[i].position = new Vector3((ranges[i].x1+ranges[i].x2)*.5f, from.y, from.z);
                    float xscale = (ranges[i].x2 - ranges[i].x1);
                    Vector3 newscale = new Vector3(xscale, 1.0f, Mud.Instance.Depth);
                    this.mesh[i].localScale = newscale;
                }
            }
            // Surplus pieces from an earlier, more fragmented layout are removed from the end so
            // RemoveAt keeps the remaining indices valid.
            for(int i = mesh.Count - 1; i >= ranges.Count; i--) {
                Spawner.Destroy(mesh[i].gameObject);
                Spawner.Destroy(trail[i].gameObject);
                mesh.RemoveAt(i);
                trail.RemoveAt(i);
            }
            this.from = from;
            this.to = to;
        }
    }
    /// <summary>
    /// One entry per collider object passed to mudInit.
    /// </summary>
    public Dictionary<GameObject, MudInstance> mudInstances = new Dictionary<GameObject, MudInstance>();
    /// <summary>
    /// Expired keys are gathered first and removed after the loop, since a Dictionary cannot be
    /// changed while it is being enumerated.
    /// </summary>
    private List<GameObject> toRemove = new List<GameObject>();
    
    /// <summary>
    /// Bit mask for Physics.RaycastAll, built in Awake.
    /// </summary>
    int triggerLayer;
    void Awake() {
        //the only thing that blocks the mud is the antimagic area. So we look in enemies trigger.
        triggerLayer = 1 << LayerMask.NameToLayer("EnemiesTrigger");
    }
    void Update () {
        toRemove.Clear();
        foreach(var mi in mudInstances) {
            mi.Value.Update(Time.deltaTime);
            if(mi.Value.IsToBeRemoved()) {
                toRemove.Add(mi.Key);
            }
        }
        foreach(GameObject go in toRemove) {
            mudInstances.Remove(go);
        }
	}    
    public void mudInit(GameObject colliderRef, Vector3 from, Vector3 to, Vector3 scale, GameObject visualPrefab, GameObject trailPrefab) {        
        // A repeated init for the same collider is ignored, so the blocking ranges stay those
        // found on the first call.
        if(mudInstances.ContainsKey(colliderRef)) return;
        MudInstance newInstance = new MudInstance(visualPrefab, trailPrefab, this.computeRowOfColliders(from.z));
        newInstance.scaleAndPosition(from, to, scale);
        mudInstances[colliderRef] = newInstance;
    }
    
    
    public void mudSetSize(GameObject colliderRef, Vector3 from, Vector3 to, Vector3 scale) {           
        Debug.Log("MudSetSize " + from.x + "->" + to.x);
        
        if(!mudInstances.ContainsKey(colliderRef)) return;
        
        MudInstance mi = mudInstances[colliderRef];       
        mi.scaleAndPosition(from, to, scale);
    }
    
    public void mudDestroyOnTimeout(GameObject colliderRef, float timeoutSec) {      
        if(!mudInstances.ContainsKey(colliderRef)) return;
        
        MudInstance mi = mudInstances[colliderRef];    
        mi.PlayAnimations();
        mi.timeoutSec = timeoutSec;
        
    }
    
       
    List<Range> computeRowOfColliders(float zRow) {
        List<Collider> cols = new List<Collider>();
        // Starts at x -99, height 0.5, at the row's z, and runs 9999 units toward +x, so only
        // areas crossing that line are found.
        Ray ray = new Ray(Vector3.right * -99.0f + Vector3.up * 0.5f + Vector3.forward * zRow, Vector3.right); //trigger > enemy layer
        RaycastHit[] allHits = Physics.RaycastAll(ray, 9999f, triggerLayer);
        
        foreach(RaycastHit h in allHits) {
            AntiMagicArea amb = h.collider.GetComponent<AntiMagicArea>();
            if(amb && amb.antiMagicProperties.antiEarth) {
                cols.Add(h.collider);
            }
        }
        // Ordered by left edge, since RaycastAll returns hits in no set order; subtract_reverse
        // then applies the blockers in this order.
        cols.Sort((x,y) => {
                    if (x.bounds.min.x > y.bounds.min.x) 
                        return 1;
                    else if (x.bounds.min.x < y.bounds.min.x)
                        return -1;
                    else
                        return 0;
        } );
        
        List<Range> lr = new List<Range>();
        foreach(Collider n in cols) {
            lr.Add(new Range(n.bounds.min.x, n.bounds.max.x));
        }
        return lr;
    }
}
/// <summary>
/// A closed interval on the x axis, used with x1 not greater than x2.
/// </summary>
public class Range {
    
    public float x1;
    public float x2;
    
    public Range(float x1, float x2) {
        this.x1 = x1; this.x2 = x2;
    }
    /// <summary>
    /// True only when this range starts at or after r.x2 and ends at or before r.x1.
    /// </summary>
    public bool intersect(Range r) {
        return (this.x1 >= r.x2 && this.x2 <= r.x1);
    }
    /// <summary>
    /// True when the intervals overlap or merely touch; 0..3 and 3..5 count as intersecting.
    /// </summary>
    public bool intersect_reverse(Range r) {
        return (this.x2 >= r.x1 && this.x1 <= r.x2);
    }
    
    /// <summary>
    /// Same pass structure as subtract_reverse, but it tests each piece with intersect and its own
    /// case order.
    /// </summary>
    public static List<Range> subtract(List<Range> a, List<Range> b) {
        List<Range> result = new List<Range>();
        foreach(Range rb in b) {
            // ~[rb.x1  : rb.x2]
            foreach(Range ra in a) {
                if(ra.intersect(rb)) {
                    if(rb.x2 <= ra.x2 && rb.x1 >= ra.x1) {
                        /// nothing left of this range
                    } else if(rb.x2 > ra.x2 && rb.x1 < ra.x1) {
                        //split
                        result.Add(new Range(ra.x1, rb.x1));
                        result.Add(new Range(rb.x2, ra.x2));
                    } else if(rb.x2 >= ra.x2 && rb.x2 <= ra.x1) {
                        result.Add(new Range(rb.x2, ra.x2));
                    } else if(rb.x1 >= ra.x2 && rb.x1 <= ra.x1) {
                        result.Add(new Range(ra.x1, rb.x1));
                    } else {
                        Debug.LogError("Error testing limits...");
                    }
                } else {
                    result.Add(ra);
                }
            }
            a = result;
            result = new List<Range>();
        }
        return a;
    }
    
    /// <summary>
    /// Each blocker in turn trims, splits, removes or keeps every current piece, and the result
    /// feeds the next blocker; e.g. 0..10 minus 2..3 then 6..7 gives 0..2, 3..6 and 7..10.
    /// </summary>
    public static List<Range> subtract_reverse(List<Range> a, List<Range> b) {
        List<Range> result = new List<Range>();
        foreach(Range rb in b) {
            // ~[rb.x1  : rb.x2]
            foreach(Range ra in a) {
                if(ra.intersect_reverse(rb)) {
                    // The blocker covers the whole piece, so nothing of it is kept.
                    if(rb.x1 <= ra.x1 && rb.x2 >= ra.x2) {
                        /// nothing left of this range
                    } else if(rb.x1 > ra.x1 && rb.x2 < ra.x2) {
                        //split
                        result.Add(new Range(ra.x1, rb.x1));
                        result.Add(new Range(rb.x2, ra.x2));
                    } else if(rb.x1 >= ra.x1 && rb.x1 <= ra.x2) {
                        result.Add(new Range(ra.x1, rb.x1));
                    } else if(rb.x2 >= ra.x1 && rb.x2 <= ra.x2) {
                        result.Add(new Range(rb.x2, ra.x2));
                    } else {
                        Debug.LogError("Error testing limits...");
                    }
                } else {
                    result.Add(ra);
                }
            }
            a = result;
            result = new List<Range>();
        }
        return a;
    }
}
