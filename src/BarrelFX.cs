/*
 * Drives a barrel's hit and death visuals by switching its renderers onto runtime copies of a
 * shared blink material and animating those copies through a list of timed effects. Health damage
 * adds or renews a colour blink. Death, or the AI's hide event, replaces every effect with a
 * dissolve that destroys the AI when it ends. Update advances each effect, removes the ones that
 * queued themselves as finished, and restores the original materials once the list is empty. The
 * two renderer groups each have their own original material and blink copy, so every material
 * setter writes to both copies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BarrelFX : MonoBehaviour {

	public Health health;
	public BarrelAI ai;
	/// <summary>
	/// Awake reads the first entry, and the material swap methods check it before doing anything,
	/// so the list must not be empty.
	/// </summary>
	public List<Renderer> rendererList;
	/// <summary>
	/// This second group is switched at the same moments as rendererList but onto its own copies;
	/// Awake also reads its first entry.
	/// </summary>
	public List<Renderer> rendererListBarrel;
	public Transform head;
	public Transform pelvis;

	/// <summary>
	/// Holds a copy of the configurator's blink material carrying the first renderer's texture; it
	/// is built only when the configurator supplies a blink material.
	/// </summary>
	private Material sharedMaterial;
	/// <summary>
	/// Taken from the first renderer in Awake and put back on all of rendererList when the last
	/// effect ends.
	/// </summary>
	private Material originalMaterial;
	
	private Material sharedMaterialBarrel;
	private Material originalMaterialBarrel;	
	
	/// <summary>
	/// The first effect added to an empty list switches the renderers to the blink copies.
	/// </summary>
	private List<BarrelFX.FX> activeFXList = new List<BarrelFX.FX>();
	/// <summary>
	/// Finished effects wait here until the update loop is over, because removing from activeFXList
	/// inside its own foreach would break the enumeration.
	/// </summary>
	private List<BarrelFX.FX> toremoveFXList = new List<BarrelFX.FX>();
	/// <summary>
	/// Set in OnDeath; OnHide takes the dissolve's element from it.
	/// </summary>
	private Damage deathDamageCause;
	private Transform cachedTransform;
	
	public event System.Action<Element> OnElementalDamage;
	public event System.Action<Element> OnElementalDeathBeginDissolve;
	public event System.Action<Element> OnElementalDeathFinishDissolve;
	
	public Transform CachedTransform
	{
		get { return cachedTransform; }
	}

	void Awake()
	{
		cachedTransform = this.transform;
		
		// Reading Renderer.material gives that renderer its own instance, and that instance is
		// what DeactiveFXMaterial restores.
		originalMaterial = rendererList[0].material;
		originalMaterialBarrel = rendererListBarrel[0].material;
		
		if(HealthVisualFeedbackConfigurator.SharedBlinkMaterial != null)
		{
			sharedMaterial = new Material(HealthVisualFeedbackConfigurator.SharedBlinkMaterial);
			// The copy keeps the blink shader but shows the barrel's own texture.
			sharedMaterial.mainTexture = originalMaterial.mainTexture;
			
			sharedMaterialBarrel = new Material(HealthVisualFeedbackConfigurator.SharedBlinkMaterial);
			sharedMaterialBarrel.mainTexture = originalMaterialBarrel.mainTexture;
		}

		// These handlers are unsubscribed again in OnDestroy.
		health.OnDamage += OnDamage;
		health.OnDeath += OnDeath;
		ai.OnHide += OnHide;

        // The bounce loop runs from spawn until OnDeath stops it.
        SoundFXManager.PlayContinuous("Barrel_Bounce");
    }

	void Update()
	{
		
		// Effects only queue their own removal during this loop, so the list is not changed while
		// it is enumerated.
		foreach (BarrelFX.FX fx in activeFXList) {
			fx.Update (Time.deltaTime);	
		}
		
		//Remove the FXs
		if (toremoveFXList.Count > 0)
		{
			foreach (BarrelFX.FX fxToRemove in toremoveFXList) {
				// The Contains check skips effects that OnHide already finished and cleared, so
				// their Finish does not run twice.
				if (activeFXList.Contains(fxToRemove))
				{
					fxToRemove.Finish();
					activeFXList.Remove(fxToRemove);
				}
			}
			toremoveFXList.Clear();
			
			//If it was the last FX, Deactive FX material
			if(activeFXList.Count == 0)
				DeactiveFXMaterial();
			
		}
	}

	void OnDestroy()
	{
		//Finish all FXs
		foreach (BarrelFX.FX fx in activeFXList) {
			// Finish on a dissolve destroys the AI, so destroying the barrel during a dissolve
			// still ends it.
			fx.Finish();	
		}
		activeFXList.Clear();
		toremoveFXList.Clear();
		
		// Only the blink copies built in Awake are destroyed here, and only when their instance ID
		// is negative.
		if(sharedMaterial != null && sharedMaterial.GetInstanceID() < 0)
		{
			GameObject.DestroyImmediate(sharedMaterial);
		}
		sharedMaterial = null;
		
		if(sharedMaterialBarrel != null && sharedMaterialBarrel.GetInstanceID() < 0)
		{
			GameObject.DestroyImmediate(sharedMaterialBarrel);
		}
		sharedMaterialBarrel = null;

		health.OnDamage -= OnDamage;
		health.OnDeath -= OnDeath;
		ai.OnHide -= OnHide;

    }

    
		
	#region "FX Interface"
	
	/// <summary>
	/// Raised from the FXColorBlink constructor, so listeners hear of each new blink but not of
	/// renewals.
	/// </summary>
	public void DoElementalDamage(Element p)
	{
		if (OnElementalDamage != null)
		{
			OnElementalDamage(p);
		}
	}
	
	/// <summary>
	/// Called from FXDissolve.Begin, and only when the dissolve has a non-zero duration.
	/// </summary>
	public void DoElementalDeathBeginDissolve(Element p)
	{
		if (OnElementalDeathBeginDissolve != null)
		{
			OnElementalDeathBeginDissolve(p);
		}
	}
	
	/// <summary>
	/// FXDissolve.Finish calls this after it has destroyed the AI.
	/// </summary>
	public void DoElementalDeathFinishDissolve(Element p)
	{
		if (OnElementalDeathFinishDissolve != null)
		{
			OnElementalDeathFinishDissolve(p);
		}
	}

	/// <summary>
	/// Returns both blink copies to white with no dissolve; ActiveFXMaterial calls it whenever the
	/// first effect arrives.
	/// </summary>
	public void ResetMaterial()
	{
		SetMaterialDissolveLerp( 0 );
		SetMaterialColor( Color.white );
	}
	
	public void SetMaterialColor(Color color)
	{
		sharedMaterial.color = color;
		sharedMaterialBarrel.color = color;
	}
	
	/// <summary>
	/// Maps one 0–1 progress value onto two shader values. The first 30% raises _DissolveTick from
	/// 0.10 to 0.30 while _DissolveLerp stays at 0. The remaining 70% drives _DissolveLerp from 0
	/// to 1. For example, lerp 0.15 gives tick 0.20 and lerp 0; lerp 0.65 gives tick 0.30 and lerp
	/// (0.65 − 0.3) / 0.7 = 0.5. Inputs outside 0–1 are clamped.
	/// </summary>
	public void SetMaterialDissolveLerp(float lerp)
	{
		float DissolveBlendFactor 			= 0.3f;
		float DissolveTickFactor  			= 0.10f + (Mathf.Clamp01(lerp / DissolveBlendFactor) * 0.2f);
		float DissolveLerpFactor  			= Mathf.Clamp01((lerp - DissolveBlendFactor) / (1f - DissolveBlendFactor));
		sharedMaterial.SetFloat("_DissolveTick", DissolveTickFactor);
		sharedMaterial.SetFloat("_DissolveLerp", DissolveLerpFactor);
		
		sharedMaterialBarrel.SetFloat("_DissolveTick", DissolveTickFactor);
		sharedMaterialBarrel.SetFloat("_DissolveLerp", DissolveLerpFactor);
	}
	
	public void SetMaterialDissolveColor(Color color)
	{
		sharedMaterial.SetColor("_DissolveColor", color);
		sharedMaterialBarrel.SetColor("_DissolveColor", color);
	}	
	
	public void SetMaterialDissolveGlobalPosition(Vector3 position)
	{
		// The three-argument Vector4 leaves w at 0.
		sharedMaterial.SetVector("_DissolvePosition", new Vector4(position.x, position.y, position.z));
		sharedMaterialBarrel.SetVector("_DissolvePosition", new Vector4(position.x, position.y, position.z));
	}
	
	public void SetMaterialDissolveScale(float scale)
	{
		sharedMaterial.SetFloat("_DissolveScale", scale);
		sharedMaterialBarrel.SetFloat("_DissolveScale", scale);
	}	
	
	/// <summary>
	/// Puts every renderer on the blink copies and resets them; if the first renderer already shows
	/// the blink copy, only the reset happens. AddFX reaches this whenever the list goes from empty
	/// to one effect, including the dissolve added after OnHide clears the list.
	/// </summary>
	public void ActiveFXMaterial()
	{
		
		//No change needed
		if(rendererList[0].material == sharedMaterial)
		{
			//reset material to initial state
			ResetMaterial();
			
			return;
		}
		
		foreach (Renderer r in rendererList) 
		{
			//change to BlinkMaterial
			r.material = sharedMaterial;
		}
		
		foreach (Renderer rBarrel in rendererListBarrel) 
		{
			//change to BlinkMaterial
			rBarrel.material = sharedMaterialBarrel;
		}
		
		//reset material to initial state
		ResetMaterial();
	}
	
	/// <summary>
	/// Returns early when the first renderer is destroyed or already shows the original; otherwise
	/// it restores both groups and skips destroyed renderers.
	/// </summary>
	public void DeactiveFXMaterial()
	{
		//No change needed
		if(rendererList[0] == null || rendererList[0].material == originalMaterial)
			return;
		
		foreach (Renderer r in rendererList) {
			//set back to original material
			if (r != null)
				r.material = originalMaterial;
		}
		
		foreach (Renderer rBarrel in rendererListBarrel) {
			//set back to original material
			if (rBarrel != null)
				rBarrel.material = originalMaterialBarrel;
		}

	}

	/// <summary>
	/// Applies a caller-chosen pair of materials, comparing only the first renderer against the
	/// first material. It leaves activeFXList alone, so the next DeactiveFXMaterial still switches
	/// back to the originals.
	/// </summary>
	public void ActiveFXMaterialCustom (Material material, Material BarrelMaterial) {

		if (rendererList[0].material == material)
			return;

		foreach (Renderer r in rendererList) {
			r.material = material;
		}
		
		foreach (Renderer rBarrel in rendererListBarrel) {		//Barrel
			rBarrel.material = BarrelMaterial;
		}
	}
	
	/// <summary>
	/// Duplicate requests are dropped, so Update finishes each effect only once.
	/// </summary>
	public void RemoveMyselfFX(BarrelFX.FX fx)
	{
		if(!toremoveFXList.Contains(fx))
			toremoveFXList.Add(fx);
	}
	
	/// <summary>
	/// Begin runs after the material switch, so a dissolve's Begin settings land on copies that
	/// have just been reset.
	/// </summary>
	public void AddFX(BarrelFX.FX fx)
	{
		activeFXList.Add(fx);
		
		if(activeFXList.Count == 1)
		{
			ActiveFXMaterial();
		}
				
		fx.Begin();
	}
	
	private void OnDamage(Damage obj)
	{

        // Energy damage shows nothing on the barrel.
        if (obj.type == Element.Energy) {
            return;
        }
    
		bool existingBlinkFoundFlag = false;
		
		// A true result means either a dissolve is running, which suppresses blinks on a dying
		// barrel, or a blink with the same configuration was found and restarted.
		foreach (BarrelFX.FX entry in activeFXList) {
			if(BarrelFX.FXColorBlink.CheckIfIsTheSameAndRenew( entry, this, obj.type ))
			{
				existingBlinkFoundFlag = true;
				break;
			}
		}
		
		if(!existingBlinkFoundFlag)
		{
			AddFX(new BarrelFX.FXColorBlink(this, obj.type));
		}
		
	}
	
	private void OnDeath(Damage cause)
	{
		deathDamageCause = cause;

        // Stop the looping bounce sound
        SoundFXManager.StopContinuous("Barrel_Bounce");
        // Break sound
        SoundFXManager.Play("Barrel_Break", false);

        // OnHide is scheduled three times; each later call returns early while a dissolve is still
        // in activeFXList.
        Invoke("OnHide", 1.0f);
        Invoke("OnHide", 2.0f);
        Invoke("OnHide", 3.0f);
    }
	
	/// <summary>
	/// The AI's hide event also calls this. When the loop reaches a dissolve it returns. Otherwise
	/// every effect is finished, the list is emptied and a dissolve for the stored death cause's
	/// element is added.
	/// </summary>
	private void OnHide()
	{
		foreach (BarrelFX.FX entry in activeFXList) {
			if(entry is BarrelFX.FXDissolve)
			{
				return;
			}
			entry.Finish();
		}
		
		activeFXList.Clear();
		AddFX(new BarrelFX.FXDissolve(this, deathDamageCause.type, ai));
	}
	#endregion
	
	
	#region "BarrelFX.FX Interface"
	
	/// <summary>
	/// Base for timed effects. Update adds frame time to timeAcc and queues the effect for removal
	/// once timeAcc reaches timeSec.
	/// </summary>
	public abstract class FX
	{
		protected BarrelFX BarrelFX;
		protected float timeSec;
		protected float timeAcc;
		
		public FX(BarrelFX BarrelFX, float timeSec)
		{
			this.BarrelFX = BarrelFX;
			this.timeSec = timeSec;
			this.timeAcc = 0;
		}
		
		protected bool IsFinished
		{
			// A duration of 0 already counts as finished on the first check.
			get { return (timeAcc >= timeSec); }
		}
		
		protected float Lerp
		{
			get {
				// Returning 1 when finished also covers timeSec 0 without dividing by zero. For
				// timeSec 2 and timeAcc 0.5, Lerp is 0.25.
				if(IsFinished)
					return 1;
				else
					return (timeAcc / timeSec);
			}
		}
		
		public virtual void Update(float elapsedSec)
		{
			this.timeAcc += elapsedSec;
			
			if(IsFinished)
				this.BarrelFX.RemoveMyselfFX(this); //When it's finished
		}
			
		public virtual void Begin()
		{
		}
		
		/// <summary>
		/// Update calls Finish after removal; OnHide and OnDestroy call it too.
		/// </summary>
		public virtual void Finish()
		{
		}
	}
	
	/// <summary>
	/// Pulses both blink copies between white and the element's configured colour for the
	/// configured duration.
	/// </summary>
	public class FXColorBlink : FX
	{
		HealthVisualFeedbackConfigurator.ConfiguratorEntry config;
	
		public FXColorBlink(BarrelFX barrelFXp, Element elementp) : base(barrelFXp, 0)
		{
			config = HealthVisualFeedbackConfigurator.GetVisualConfiguration(elementp);
	
			timeSec = config.TimeToBlinkSec;
			// Renewals also call DoElementalEffect, but only this constructor raises the damage
			// event.
			DoElementalEffect( barrelFXp, elementp );
			barrelFXp.DoElementalDamage(elementp);
		}
		
		private void DoElementalEffect( BarrelFX barrelFXp, Element elementp )
		{
			
			// This position takes x and z from the pelvis and y from the barrel's root.
			Vector3 pelvisPosition = new Vector3 ( barrelFXp.pelvis.position.x, barrelFXp.CachedTransform.position.y, barrelFXp.pelvis.position.z );
			
			if (elementp == Element.Water) {
				FXInstanceController.InstanciateIceCube( pelvisPosition, barrelFXp.CachedTransform.rotation, config.TimeToBlinkSec );
			} else if (elementp == Element.Fire) {
				FXInstanceController.InstanciateFollowFire(barrelFXp.head.gameObject, config.TimeToBlinkSec);
			} else if (elementp == Element.Earth) {
				// The mud effect lasts 2 s longer than the blink.
				FXInstanceController.InstanciateFollowMud(barrelFXp.gameObject, config.TimeToBlinkSec+2.0f);
			}
		}

		public static bool CheckIfIsTheSameAndRenew(FX entryp, BarrelFX barrelFXp, Element elementp)
		{
			if(entryp is FXDissolve)
				return true;
			
			if(!(entryp is FXColorBlink))
				return false;
			
			FXColorBlink currentFXBlinkForCheck = entryp as FXColorBlink;
			HealthVisualFeedbackConfigurator.ConfiguratorEntry configForCheck = HealthVisualFeedbackConfigurator.GetVisualConfiguration(elementp);
			// The match is by configuration entry, so two elements that share an entry renew the
			// same blink.
			if(currentFXBlinkForCheck.config == configForCheck)
			{
				// Resetting timeAcc restarts both the duration and the sine phase.
				currentFXBlinkForCheck.timeAcc = 0;
				currentFXBlinkForCheck.DoElementalEffect( barrelFXp, elementp );
				
				return true;
			}
			
			return false;

		}
		
		public override void Update (float elapsedSec)
		{
			base.Update (elapsedSec);
			
			if(!IsFinished)
			{
				// The sine is mapped onto 0–1, so at timeAcc 0 the colour is halfway between white
				// and the element colour. It reaches the full colour when timeAcc × BlinkSpeed is
				// π/2. Once the blink is finished no colour is written.
				float colorInt = Mathf.Sin(timeAcc * config.BlinkSpeed) * 0.5f + 0.5f;
				BarrelFX.SetMaterialColor(Color.Lerp(Color.white, config.color, colorInt));
			}
		}
	}
	
	public class FXDissolve : FX
	{
		MaterialDeathConfigurator.ConfiguratorEntry config;
		MaterialDeathConfigurator.InnerConfiguration innerconfig;
		Element element;
        BarrelAI ai;

		public FXDissolve(BarrelFX barrelFXp, Element elementp, BarrelAI aip) : base(barrelFXp, 0)
		{
			element = elementp;
			// The entry comes from the fixed EnumType.Normal, and the element picks the inner
			// settings within it.
			config = MaterialDeathConfigurator.GetVisualConfiguration(Krinkle.EnumType.Normal);
			innerconfig = config.queryByElement(elementp);
            ai = aip;

            if (elementp == Element.Fire) {
				FXInstanceController.InstanciateFollowFire(barrelFXp.head.gameObject, innerconfig.seconds);
			} else if (elementp == Element.Water) {
				FXInstanceController.InstanciateIceDeath(barrelFXp.CachedTransform.position, barrelFXp.CachedTransform.rotation );
			}
			
			// With dissolving off the duration is 0. Begin then skips its setup, the first Update
			// finishes the effect, and Finish destroys the AI on that frame.
			if(!innerconfig.iCanDissolve)
			{
				this.timeSec = 0;
				return;
			}
			this.timeSec = innerconfig.seconds; 
		}
		
		public override void Begin ()
		{
			if(timeSec == 0) return;
			BarrelFX.SetMaterialDissolveScale(innerconfig.dissolveGranularity);
			BarrelFX.SetMaterialDissolveColor (innerconfig.color);
			// The dissolve is centred on the barrel's position at the moment it begins.
			BarrelFX.SetMaterialDissolveGlobalPosition(BarrelFX.CachedTransform.position);
		
			BarrelFX.DoElementalDeathBeginDissolve(element);
		
		}
		
		public override void Update (float elapsedSec)
		{
			base.Update (elapsedSec);	
		
			float flipingTexturesPercentage = 0.2f;
			// The texture colour blend completes within the first 20% of progress: Lerp 0.1 gives
			// halfway, and 0.2 onward gives the full colorTex.
			BarrelFX.SetMaterialColor(Color.Lerp(Color.white, innerconfig.colorTex, Mathf.Clamp01(Lerp/flipingTexturesPercentage)));
			BarrelFX.SetMaterialDissolveLerp(Lerp);
		}
		
		public override void Finish ()
		{
			// The AI is destroyed before the finish event fires, so listeners run afterwards.
			ai.Destroy();
			BarrelFX.DoElementalDeathFinishDissolve(element);
		}
	}
	
	#endregion
}
