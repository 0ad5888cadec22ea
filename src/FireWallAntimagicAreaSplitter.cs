/*
 * Lays a fire wall along x on one row as separate pieces that leave gaps at the anti-fire areas
 * crossing that row, with one entry per collider object. firewallInit raycasts the row once for
 * its blocked x ranges and builds the pieces. firewallSetSize rebuilds them for new end points
 * against those same ranges. firewallDestroyOnTimeout starts the flames and sets a countdown.
 * Update runs every countdown each frame and drops expired entries, whose pieces are already
 * destroyed. Calls for an unknown collider object, and a second init for a known one, are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FireWallAntiMagicAreaSplitter : MonoBehaviour
{
    [System.Serializable]
    public class FireInstance
    {
        /// <summary>
        /// mesh[i] and trail[i] form one piece; both lists are always added to, removed from and
        /// cleared together.
        /// </summary>
        public List<Transform> mesh = new List<Transform>();
        public List<Transform> trail = new List<Transform>();


        public GameObject firewallPrefab;
        public GameObject firewallTrailPrefab;

        public Vector3 from;
        public Vector3 to;

        /// <summary>
        /// Large enough that an instance expires only after firewallDestroyOnTimeout sets a real
        /// countdown.
        /// </summary>
        public float timeoutSec = 999999f;

        /// <summary>
        /// Blocked x ranges of the row, read once at creation; every later resize subtracts these
        /// same ranges.
        /// </summary>
        public List<Range> antimagicAreaFirewallRange;

        public FireInstance(GameObject firewallPrefab, GameObject firewallTrailPrefab, List<Range> firewallRange)
        {
            this.firewallPrefab = firewallPrefab;
            this.firewallTrailPrefab = firewallTrailPrefab;

            antimagicAreaFirewallRange = firewallRange;
        }

        public void PlayFlames()
        {
            foreach (Transform fw in mesh)
            {
                // Passes the wall's whole span from the last scaleAndPosition, not each piece's
                // width; every mesh needs an AdjustParticle component.
                fw.GetComponent<AdjustParticle>().Cast(to.x - from.x);
            }
        }
        public void Destroy()
        {
            foreach (Transform t in mesh)
            {
                // A destroyed Unity object compares equal to null, so pieces already gone are
                // skipped.
                if(t != null)
                    Spawner.Destroy(t.gameObject);
            }


            foreach (Transform t in trail)
            {
                if(t != null)
                    Spawner.Destroy(t.gameObject);
            }

            mesh.Clear();
            trail.Clear();
        }

        public void Update(float deltaTimeSec)
        {
            timeoutSec -= deltaTimeSec;
            if(timeoutSec < 0)
            {
                Destroy();
            }
        }
        public bool IsToBeRemoved()
        {
            return timeoutSec < 0;
        }

        public void scaleAndPosition(Vector3 from, Vector3 to, Vector3 scale)
        {
            List<Range> ranges = new List<Range>();

            ranges.Add(new Range(from.x, to.x));

            // The remaining pieces, possibly none, drive the loop. Example: if 0..3 and 6..10
            // remain, piece 0 is width 3 at x 1.5 and piece 1 is width 4 at x 8.
            ranges = Range.subtract(ranges, antimagicAreaFirewallRange);

            for (int i = 0; i < ranges.Count; i++)
            {
                // Missing pieces are spawned; pieces left over from an earlier call are removed
                // below.
                if (i >= mesh.Count)
                {
                    trail.Add(Spawner.Spawn(firewallTrailPrefab, new Vector3(ranges[i].x1 + 0.5f, from.y, from.z), firewallTrailPrefab.transform.rotation).transform);
                    mesh.Add(Spawner.Spawn(firewallPrefab, new Vector3((ranges[i].x1 + ranges[i].x2) / 2.0f, from.y, from.z), firewallPrefab.transform.rotation).transform);
                    mesh[i].localScale = new Vector3(ranges[i].x2 - ranges[i].x1, 1, scale.z);
                }
                else
                {
                    trail[i].position = new Vector3(ranges[i].x2, from.y, from.z);
                    mesh[i].position = new Vector3((ranges[i].x1 + ranges[i].x2) / 2.0f, from.y, from.z);

                    // New and reused meshes are stretched to the piece. Example: piece 2..6 gives
                    // width 4, centred at x 4.
                    float width = ranges[i].x2 - ranges[i].x1;
                    Vector3 preferredScale = new Vector3(width, 1, scale.z);
                    mesh[i].localScale = preferredScale;
                }
                
            }

            // Walks backwards so that RemoveAt does not shift indices still to visit. Example: 3
            // old pieces and 1 range remove index 2, then index 1.
            for (int i = mesh.Count - 1; i >= ranges.Count; i--)
            {
                Spawner.Destroy(mesh[i].gameObject);
                Spawner.Destroy(trail[i].gameObject);
                mesh.RemoveAt(i);
                trail.RemoveAt(i);
            }

            // Stored last, so PlayFlames uses the latest span.
            this.from = from;
            this.to = to;
        }
    }

    /// <summary>
    /// This is a mask, not a layer index: layer n is stored as 1 &lt;&lt; n.
    /// </summary>
    int triggerLayer;

    public Dictionary<GameObject, FireInstance> firewallInstances = new Dictionary<GameObject, FireInstance>();

    private List<GameObject> toRemove = new List<GameObject>();

    // Use this for initialization
    void Awake()
    {
        triggerLayer = 1 << LayerMask.NameToLayer("EnemiesTrigger");
    }

    // Update is called once per frame
    void Update()
    {
        // Expired keys are collected first and removed after the loop, because a Dictionary cannot
        // be changed while it is enumerated.
        toRemove.Clear();

        foreach (KeyValuePair<GameObject, FireInstance> pair in firewallInstances)
        {
            pair.Value.Update(Time.deltaTime);

            if(pair.Value.IsToBeRemoved())
            {
                toRemove.Add(pair.Key);
            }
        }

        foreach(GameObject g in toRemove)
        {
            firewallInstances.Remove(g);
        }
    }

    public void firewallInit(GameObject colliderRef, Vector3 from, Vector3 to, Vector3 scale, GameObject visualPrefab, GameObject trailPrefab)
    {
        if (firewallInstances.ContainsKey(colliderRef))
            return;

        // Ranges are read at from.z only here, so areas that appear or move later do not split
        // this wall.
        FireInstance fi = new FireInstance(visualPrefab, trailPrefab, computeRowOfColliders(from.z));
        fi.scaleAndPosition(from, to, scale);

        firewallInstances[colliderRef] = fi;

    }
    public void firewallSetSize(GameObject colliderRef, Vector3 from, Vector3 to, Vector3 scale)
    {
        if (!firewallInstances.ContainsKey(colliderRef))
            return;

        FireInstance fi = firewallInstances[colliderRef];
        fi.scaleAndPosition(from, to, scale);


    }
    public void firewallDestroyOnTimeout(GameObject colliderRef, float timeoutSec)
    {
        if (!firewallInstances.ContainsKey(colliderRef))
            return;

        FireInstance fi = firewallInstances[colliderRef];
        fi.PlayFlames();
        // From now on Update counts this down and removes the wall once it falls below zero.
        fi.timeoutSec = timeoutSec;
    }


    //raycast right from te edge of the level
    private List<Range> computeRowOfColliders(float zRow)
    {
        List<Collider> colliders = new List<Collider>();

        // The ray starts at x 99 and points towards -x, so it crosses the row from the right; only
        // the EnemiesTrigger layer is hit.
        Ray ray = new Ray(new Vector3(99f, 0.5f, zRow), new Vector3(-1, 0, 0));

        RaycastHit[] hits = Physics.RaycastAll(ray, 9999f, triggerLayer);

        foreach (RaycastHit hit in hits )
        {
            AntiMagicArea amp = hit.collider.GetComponent<AntiMagicArea>();
            // Only areas flagged antiFire block the wall.
            if (amp && amp.antiMagicProperties.antiFire)
            {
                colliders.Add(hit.collider);

            }
        }

        // sort by xmin (right to left)
        colliders.Sort((x,y ) => {
            // Sorted by left edge in descending order, so the rightmost area comes first.
            if (x.bounds.min.x < y.bounds.min.x)
                return 1;
            else if (x.bounds.min.x > y.bounds.min.x)
                return -1;
            else return 0;
        });

        List<Range> ranges = new List<Range>();

        foreach (Collider c in colliders)
        {
            // Each range stores the right edge first (x1 = max.x, x2 = min.x), matching the
            // right-to-left order.
            ranges.Add(new Range(c.bounds.max.x, c.bounds.min.x));

            Debug.Log("[" + c.bounds.max.x + "," + c.bounds.min.x  + "]");
        }


        return ranges;
    }


}
