/*
 * Drives a creature's visual feedback: damage starts or renews a color-blink effect, and hiding
 * after death starts a dissolve. Effects are FX objects in activeFXList; Update advances each by
 * frame time, and an effect that runs out only queues itself through RemoveMyselfFX, so the list
 * changes after the loop, where Finish is called. Adding the first effect puts a per-creature copy
 * of the blink material on every renderer, and emptying the list puts the original material back.
 * Events report elemental damage and the start and end of a dissolve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KrinkleFX : MonoBehaviour {

    // ===================================================================
    //		    IDS
    // ===================================================================	
    public Health health;
    public AI ai;
    public Krinkle krinkle;
    /// <summary>
    /// Awake, ActiveFXMaterial and DeactiveFXMaterial read element 0, so the list must hold at
    /// least one renderer.
    /// </summary>
    public List<Renderer> rendererList;
    public Transform head;
    public Transform pelvis;

    /// <summary>
    /// Per-creature material that every SetMaterial method writes to; it stays null when
    /// HealthVisualFeedbackConfigurator.SharedBlinkMaterial is null.
    /// </summary>
    private Material sharedMaterial;
    /// <summary>
    /// Only renderer 0's material is saved; DeactiveFXMaterial puts it on every renderer.
    /// </summary>
    private Material originalMaterial;

    /// <summary>
    /// Set by OnDeath and read by OnHide for the dissolve element, so OnDeath must run before
    /// OnHide.
    /// </summary>
    private Damage deathDamageCause;

    private Transform cachedTransform;
    public Transform CachedTransform { get { return cachedTransform; }}

    // ===================================================================
    //		    Observers
    // ===================================================================	
    public event Action<Element> OnElementalDamage;
    /// <summary>
    /// Raised from FXDissolve.Begin, and only when the dissolve has a nonzero duration.
    /// </summary>
    public event Action<Element> OnElementalDeathBeginDissolve;
    /// <summary>
    /// Raised from FXDissolve.Finish, right after the AI is destroyed.
    /// </summary>
    public event Action<Element> OnElementalDeathFinishDissolve;

    // ===================================================================
    //		    ABSTRACT CLASS FX
    // ===================================================================	
    public abstract class FX
    {
        protected KrinkleFX krinkleFX;
        protected float timeSec;
        protected float timeAcc;
        /// <summary>
        /// timeSec may be 0 here; subclass constructors set the real duration afterwards.
        /// </summary>
        public FX(KrinkleFX krinkleFX,float timeSec)
        {
            this.krinkleFX = krinkleFX;
            this.timeSec = timeSec;
            this.timeAcc = 0.0f;
        }
        /// <summary>
        /// With timeSec 0, this is true from the first check.
        /// </summary>
        protected bool IsFinished { get { return timeAcc >= timeSec; } }
        /// <summary>
        /// Progress in [0,1]: timeSec 2 and timeAcc 0.5 give 0.25. Returning 1 once finished caps
        /// overshoot and avoids dividing by a zero timeSec.
        /// </summary>
        protected float Lerp { get { if (IsFinished) return 1.0f; return timeAcc / timeSec; } }
        public virtual void Update(float elapsedSec)
        {
            timeAcc += elapsedSec;
            // Only queues removal; KrinkleFX.Update calls Finish and drops the effect after its
            // loop, since the list can't change during foreach.
            if (IsFinished) krinkleFX.RemoveMyselfFX(this);
        }
        /// <summary>
        /// Called by AddFX after the FX material is in place.
        /// </summary>
        public virtual void Begin() { }
        /// <summary>
        /// Called on removal, in OnHide and in KrinkleFX.OnDestroy.
        /// </summary>
        public virtual void Finish() { }
    }
    // ===================================================================
    //		    Class FX COLOR BLINK
    //      it desides if we are updating this fx or we are going
    //      to restart it.
    //      if we are already fading for the same element, we just
    //      reset the fade.
    // ===================================================================	
    public class FXColorBlink : FX
    {
        HealthVisualFeedbackConfigurator.ConfiguratorEntry config;

        /// <summary>
        /// The blink length comes from the element's configuration; constructing a blink also
        /// spawns the element effect and raises OnElementalDamage.
        /// </summary>
        public FXColorBlink(KrinkleFX krinkleFXp,Element elementp) : base(krinkleFXp,0.0f)
        {
            config = HealthVisualFeedbackConfigurator.GetVisualConfiguration(elementp);
            timeSec = config.TimeToBlinkSec;
            DoElementalEffect(krinkleFXp, elementp);
            krinkleFXp.DoElementalDamage(elementp);
        }

        /// <summary>
        /// Water spawns an ice cube (a flyer variant for Flyer types, none for Water, Robot, Undead
        /// or King types), Fire a following fire on the head for the blink time, and Earth or Spike
        /// mud for the blink time plus 2 seconds.
        /// </summary>
        private void DoElementalEffect(KrinkleFX krinkleFXp, Element elementp)
        {
            if (elementp == Element.Water)
            {
                if (krinkleFXp.krinkle.type == Krinkle.EnumType.Flyer)
                {
                    // The cube sits under the pelvis horizontally but at the root's height, and is
                    // parented to the creature's parent rather than the creature.
                    FXInstanceController.InstanciateIceCubeForFlyer(new Vector3(krinkleFXp.pelvis.position.x, krinkleFXp.CachedTransform.position.y, krinkleFXp.pelvis.position.z),
                           krinkleFXp.CachedTransform.rotation, SkillManager.CrownOfIce.FrozenTime, krinkleFXp.transform.parent);
                }
                else if (krinkleFXp.krinkle.type != Krinkle.EnumType.Water
                    && krinkleFXp.krinkle.type != Krinkle.EnumType.Robot
                    && krinkleFXp.krinkle.type != Krinkle.EnumType.Undead
                    && krinkleFXp.krinkle.type != Krinkle.EnumType.King)

                {
                    FXInstanceController.InstanciateIceCube(new Vector3(krinkleFXp.pelvis.position.x, krinkleFXp.CachedTransform.position.y, krinkleFXp.pelvis.position.z),
                        krinkleFXp.CachedTransform.rotation, SkillManager.CrownOfIce.FrozenTime, krinkleFXp.transform.parent);
                }
            }
            else if (elementp == Element.Fire)
            {
                FXInstanceController.InstanciateFollowFire(krinkleFXp.head.gameObject, config.TimeToBlinkSec);
            }
            else if (elementp == Element.Earth || elementp == Element.Spike)
            {
                FXInstanceController.InstanciateFollowMud(krinkleFXp.gameObject, config.TimeToBlinkSec + 2);
            }
        }

        /// <summary>
        /// Returns true when an existing effect absorbs the new hit: a dissolve absorbs every hit,
        /// and a blink absorbs a hit whose element gives the same configuration entry, restarting
        /// its timer and spawning the element effect again. Unlike a new blink, renewal does not
        /// raise OnElementalDamage.
        /// </summary>
        public static bool CheckIfIsTheSameAndRenew(KrinkleFX.FX entryp, KrinkleFX krinkleFXp, Element elementp)
        {
            if (entryp is KrinkleFX.FXDissolve)
                return true;

            if (entryp is KrinkleFX.FXColorBlink)
            {
                KrinkleFX.FXColorBlink other = entryp as KrinkleFX.FXColorBlink;
                HealthVisualFeedbackConfigurator.ConfiguratorEntry config = HealthVisualFeedbackConfigurator.GetVisualConfiguration(elementp);
                // The match is by configuration entry, not by element.
                if (other.config == config)
                {
                    other.timeAcc = 0;
                    other.DoElementalEffect(krinkleFXp, elementp);
                    return true;
                }
            }
            return false;
        }
        public override void Update(float elapsedSec)
        {
            base.Update(elapsedSec);

            // The finishing frame skips the tint; the original material comes back once the list
            // is empty.
            if (!IsFinished)
            {
                // Maps the sine from [-1,1] to [0,1] so the tint pulses between white and the
                // element color; timeAcc times BlinkSpeed equal to π/2 gives 1, full element
                // color.
                float lerp = Mathf.Sin(timeAcc * config.BlinkSpeed) * 0.5f + 0.5f;
                krinkleFX.SetMaterialColor(Color.Lerp(Color.white, config.color, lerp));
            }
        }
    }
    // ===================================================================
    //		    Class FX DISOLVE
    // ===================================================================	
    public class FXDissolve : FX
    {
        MaterialDeathConfigurator.ConfiguratorEntry config;
        MaterialDeathConfigurator.InnerConfiguration innerconfig;
        AI ai;
        Element element;
        /// <summary>
        /// Reads the death configuration for the creature type and the element; fire or ice death
        /// effects spawn here whether or not dissolving is allowed.
        /// </summary>
        public FXDissolve(KrinkleFX krinkleFXp, Element elementp, AI aip) : base(krinkleFXp,0.0f)
        {
            element = elementp;
            config = MaterialDeathConfigurator.GetVisualConfiguration(krinkleFXp.krinkle.Type);
            innerconfig = config.queryByElement(elementp);
            ai = aip;

            if (elementp == Element.Fire)
            {
                FXInstanceController.InstanciateFollowFire(krinkleFXp.head.gameObject, innerconfig.seconds);
            }
            else if (elementp == Element.Water)
            {
                FXInstanceController.InstanciateIceDeath(krinkleFXp.CachedTransform.position, krinkleFXp.CachedTransform.rotation);
            }

            // A zero duration makes IsFinished true at once: Begin skips the dissolve setup, and
            // the first KrinkleFX.Update queues the effect and calls Finish in the same frame.
            if (innerconfig.iCanDissolve == false)
            {
                timeSec = 0;
            }
            else{
                timeSec = innerconfig.seconds;
            }
        }
        public override void Begin ()
        {
            if (timeSec == 0)
            {
                return;
            }
            krinkleFX.SetMaterialDissolveScale(innerconfig.dissolveGranularity);
            krinkleFX.SetMaterialDissolveColor(innerconfig.color);
            krinkleFX.SetMaterialDissolveGlobalPosition(krinkleFX.CachedTransform.position);
            krinkleFX.DoElementalDeathBeginDissolve(element);
        }
        public override void Update(float elapsedSec)
        {
            base.Update(elapsedSec);

            // The tint reaches colorTex within the first fifth of the dissolve: Lerp 0.1 gives
            // 0.5, half-way from white.
            float step = 0.2f;
            krinkleFX.SetMaterialColor(Color.Lerp(Color.white, innerconfig.colorTex, Mathf.Clamp01(Lerp / step)));
            krinkleFX.SetMaterialDissolveLerp(Lerp);
        }
       /// <summary>
       /// Destroys the AI before raising the event.
       /// </summary>
       public override void Finish()
        {
            ai.Destroy();
            krinkleFX.DoElementalDeathFinishDissolve(element);
        }
    }
    // ===================================================================
    //		    Unity Callback
    // ===================================================================	
    void Awake () {
        cachedTransform = transform;
	    originalMaterial = rendererList[0].material;
		if (HealthVisualFeedbackConfigurator.SharedBlinkMaterial != null)
		{
            // A new Material per creature so tint and dissolve settings stay on this creature; it
            // takes over the original texture.
            sharedMaterial = new Material(HealthVisualFeedbackConfigurator.SharedBlinkMaterial);
            sharedMaterial.mainTexture = originalMaterial.mainTexture;
		}
        // All three handlers are removed again in OnDestroy.
        health.OnDamage += OnDamage;
        health.OnDeath += OnDeath;
        ai.OnHide += OnHide;
	}

    void OnEnable ()
    {
        // Each time the component is enabled, Fire-type creatures get a following fire on the head
        // and Invisible ones a mist.
        if (krinkle.Type == Krinkle.EnumType.Fire) // fire wall
        {
            FXInstanceController.InstanciateFollowFire(head.gameObject);
        }
        else if (krinkle.Type == Krinkle.EnumType.Invisible)
        {
            FXInstanceController.InstanciateInvisibleMist(gameObject);
        }
    }

    void OnDisable ()
    {
    }
	
	// Update is called once per frame
	void Update () {
		foreach (FX fx in activeFXList)
        {
            fx.Update(Time.deltaTime);
        }
        if (toremoveFXList.Count > 0)
        {
            foreach (FX fx in toremoveFXList)
            {
                // The Contains check skips effects OnHide already cleared, so Finish is not called
                // twice for them.
                if (activeFXList.Contains(fx))
                {
                    fx.Finish();
                    activeFXList.Remove(fx);
                }
            }
            toremoveFXList.Clear();
            // if there is no more fx, restore the original material
            if (activeFXList.Count == 0)
            {
                // Runs only after a removal pass, so a list emptied by OnHide is followed by AddFX
                // rather than a restore.
                DeactiveFXMaterial();
            }
        }
	}

	void OnDestroy()
	{
        // finis all fx, and clean the list
	    foreach (FX fx in activeFXList)
        {
            // Finish runs for every remaining effect, so a pending dissolve still destroys the AI
            // and raises its event.
            fx.Finish();
        }
        activeFXList.Clear();
        toremoveFXList.Clear();
		if (sharedMaterial != null)
		{
			if (sharedMaterial.GetInstanceID() < 0)
			{
				DestroyImmediate(sharedMaterial);
			}
		}
        sharedMaterial = null;
        // The copy that reading the renderer's material made in Awake goes with the creature.
        Destroy(originalMaterial);
        health.OnDamage -= OnDamage;
        health.OnDeath -= OnDeath;
        ai.OnHide -= OnHide;
    }
    // ===================================================================
    //		    FXs of health
    // ===================================================================	
    private void OnDamage(Damage obj)
    {
        // Energy damage starts no blink and renews none.
        if (obj.type == Element.Energy)
            return;

        bool absorbed = false;
        // Stops at the first effect that absorbs the hit; since a dissolve absorbs everything, no
        // blink starts while dissolving.
        foreach (FX item in activeFXList) {
            if (FXColorBlink.CheckIfIsTheSameAndRenew(item, this, obj.type)) {
                absorbed = true;
                if (obj.type == Element.Fire){
                    krinkle.OnFire = true;
                    // end fire
                    float sec = HealthVisualFeedbackConfigurator.GetVisualConfiguration(Element.Fire).TimeToBlinkSec;
                    // CancelInvoke clears every pending Invoke on this component, so the fire's
                    // end moves to a full blink length after this hit.
                    CancelInvoke();
                    Invoke("FireOut", sec);
                }

                break;
            }
        }

        if (!absorbed)
        {
            AddFX (new FXColorBlink(this,obj.type));

            if (obj.type == Element.Fire)
            {
                krinkle.OnFire = true;
                // end fire
                float sec = HealthVisualFeedbackConfigurator.GetVisualConfiguration(Element.Fire).TimeToBlinkSec;
                // No cancel here, so a FireOut scheduled earlier can still clear OnFire sooner.
                Invoke("FireOut", sec);
            }
        }
    }
    void FireOut()
    {
        krinkle.OnFire = false;
    }

    private void OnDeath(Damage cause)
    {
        // save
        deathDamageCause = cause;
        SkeletonSkin skeleton = GetComponent<SkeletonSkin>();
        if (skeleton != null)
        {
            // Death turns off the skeleton skin if the creature has one.
            skeleton.forceDeactiveSkeleton();
        }
    }

    private void OnHide()
    {
        // If a dissolve is already active, returns without clearing the list; otherwise every
        // effect is finished, the list cleared and one dissolve started.
        foreach (FX item in activeFXList)
        {
            if (item is FXDissolve)
                return; // so something is dissolve, do not dissolve again. only one dissolve

            item.Finish();
        }
        activeFXList.Clear();
        // Adding to the emptied list makes this the first effect, so AddFX puts the FX material on
        // and resets it before Begin.
        AddFX (new FXDissolve(this,deathDamageCause.type, ai));
    }

    public void DoElementalDamage (Element p)
    {
        if (OnElementalDamage != null) OnElementalDamage(p);
    }

    public void DoElementalDeathBeginDissolve(Element p)
    {
        if (OnElementalDeathBeginDissolve != null) OnElementalDeathBeginDissolve(p);
    }

    public void DoElementalDeathFinishDissolve(Element p)
    {
        if (OnElementalDeathFinishDissolve != null) OnElementalDeathFinishDissolve(p);
    }

    public void ResetMaterial ()
    {
        SetMaterialDissolveLerp(0);
        SetMaterialColor(Color.white);
    }

    public void SetMaterialColor (Color color)
    {
        sharedMaterial.color = color;
    }

    public void SetMaterialDissolveLerp (float lerp)
    {
        // make the tick grow gradually from 0.1 to 0.3 to avoid a jump of the tick. The dissolve lerp only starts once lerp passes 0.3
        float dissolveTick = 0.1f + Mathf.Clamp01(lerp/0.3f) * 0.2f;
        float dissolveLerp = Mathf.Clamp01((lerp - 0.3f) / (1.0f - 0.3f));
        sharedMaterial.SetFloat("_DissolveTick", dissolveTick);
        sharedMaterial.SetFloat("_DissolveLerp", dissolveLerp);
    }

    public void SetMaterialDissolveColor(Color color)
    {
        sharedMaterial.SetColor("_DissolveColor", color);
    }

    public void SetMaterialDissolveGlobalPosition (Vector3 position)
    {
        // The fourth component is 0.
        sharedMaterial.SetVector("_DissolvePosition", new Vector4(position.x,position.y,position.z));
    }

    public void SetMaterialDissolveScale(float scale)
    {
        sharedMaterial.SetFloat("_DissolveScale", scale);
    }


    /// <summary>
    /// If renderer 0 already has the shared material it only resets; otherwise every renderer gets
    /// it. Either way tint and dissolve go back to white and zero.
    /// </summary>
    public void ActiveFXMaterial ()
    {
        if (rendererList[0].material == sharedMaterial)
        {
            ResetMaterial();
            return;
        }
        foreach (Renderer mesh in rendererList) {
            mesh.material = sharedMaterial;
        }
        ResetMaterial();
    }

    public void DeactiveFXMaterial ()
    {
        // Only renderer 0 ends the call when destroyed; later destroyed renderers are skipped in
        // the loop.
        if (rendererList[0] == null) {
            return;
        }

        if (rendererList[0].material == originalMaterial) {
            return;
        }
        foreach (Renderer mesh in rendererList) {
            if (mesh != null) {
                mesh.material = originalMaterial;
            }
        }

    }

    /// <summary>
    /// Puts a given material on every renderer; unlike ActiveFXMaterial it resets nothing, and
    /// DeactiveFXMaterial still puts the original back.
    /// </summary>
    public void ActiveFXMaterialCustom(Material material)
    {
        if (rendererList[0].material == material)
        {
            return;
        }
        foreach (Renderer mesh in rendererList)
        {
            mesh.material = material;
        }
    }

    // ===================================================================
    //		    Active FX lists
    // ===================================================================	
    List<FX> activeFXList = new List<KrinkleFX.FX>();
    List<FX> toremoveFXList = new List<KrinkleFX.FX>();

    /// <summary>
    /// Duplicates are ignored, so one removal pass finishes an effect at most once.
    /// </summary>
    public void RemoveMyselfFX (FX fx)
    {
        if (toremoveFXList.Contains(fx) == false)
        {
            toremoveFXList.Add(fx);
        }
    }
    /// <summary>
    /// Begin runs after the material swap, so FXDissolve's settings land on the shared material
    /// after its reset.
    /// </summary>
    public void AddFX (FX fx)
    {
        activeFXList.Add(fx);
        if (activeFXList.Count == 1)
        {
            ActiveFXMaterial();
        }
        fx.Begin();
    }
}
