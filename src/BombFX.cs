/*
 * Shows a bomb's hit feedback by switching its renderers to a runtime copy of a shared blink
 * material and animating that copy through a list of timed effects. Update advances the effects
 * and removes each one once it reports finished. Damage of any element other than energy adds or
 * renews a colour blink; energy damage only shows a spark object for a short time. A fuse effect
 * is spawned on every enable. The original material is restored when the effect list empties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BombFX : MonoBehaviour {

	public Health health;
	/// <summary>
	/// Awake reads the first entry, and the swap methods check it, so the list must not be empty.
	/// </summary>
	public List<Renderer> rendererList;
	public Transform head;						
	public Transform pelvis;					
	/// <summary>
	/// Hidden in Awake and shown only by energy hits.
	/// </summary>
	public GameObject shockParticle;

	/// <summary>
	/// Holds a blink-material copy that is built only when the configurator supplies a blink
	/// material.
	/// </summary>
	private Material sharedMaterial;
	private Material originalMaterial;
	
	/// <summary>
	/// The first effect added to an empty list switches the renderers to the blink copy.
	/// </summary>
	private List<BombFX.FX> activeFXList = new List<BombFX.FX>();
	/// <summary>
	/// Finished effects wait here so that activeFXList is not changed while Update enumerates it.
	/// </summary>
	private List<BombFX.FX> toremoveFXList = new List<BombFX.FX>();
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
        shockParticle.SetActive(false);
        originalMaterial = rendererList[0].material;
		
		if(HealthVisualFeedbackConfigurator.SharedBlinkMaterial != null)
		{
			sharedMaterial = new Material(HealthVisualFeedbackConfigurator.SharedBlinkMaterial);
			// The copy keeps the blink shader but shows the bomb's own texture.
			sharedMaterial.mainTexture = originalMaterial.mainTexture;
		}

		health.OnDamage += OnDamage;
		health.OnDeath += OnDeath;
    }

    /// <summary>
    /// Runs on every enable, so each re-enable spawns another fuse effect that follows the head.
    /// </summary>
    private void OnEnable()
    {

        // Fire Fuse FX
        FXInstanceController.InstanciateFollowBombFuse( head.gameObject );
    }

    private void OnDisable()
    {
    }

    void Update()
	{
		
		foreach (BombFX.FX fx in activeFXList) {
			fx.Update (Time.deltaTime);	
		}
		
		//Remove the FXs
		if (toremoveFXList.Count > 0)
		{
			foreach (BombFX.FX fxToRemove in toremoveFXList) {
				// The Contains check keeps Finish from running on an effect that is no longer
				// listed.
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
		foreach (BombFX.FX fx in activeFXList) {
			// Finish on a dissolve destroys the AI.
			fx.Finish();	
		}
		activeFXList.Clear();
		toremoveFXList.Clear();
		
		// The blink copy is destroyed only when its instance ID is negative.
		if(sharedMaterial != null && sharedMaterial.GetInstanceID() < 0)
		{
			GameObject.DestroyImmediate(sharedMaterial);
		}
		sharedMaterial = null;
		// The copy that reading the renderer's material made in Awake goes with the bomb.
		Destroy(originalMaterial);

		health.OnDamage -= OnDamage;
		health.OnDeath -= OnDeath;
    }

    
		
	#region "FX Interface"
	
	/// <summary>
	/// Raised only by the FXColorBlink constructor, not by renewals.
	/// </summary>
	public void DoElementalDamage(Element p)
	{
		if (OnElementalDamage != null)
		{
			OnElementalDamage(p);
		}
	}
	
	public void DoElementalDeathBeginDissolve(Element p)
	{
		if (OnElementalDeathBeginDissolve != null)
		{
			OnElementalDeathBeginDissolve(p);
		}
	}
	
	public void DoElementalDeathFinishDissolve(Element p)
	{
		if (OnElementalDeathFinishDissolve != null)
		{
			OnElementalDeathFinishDissolve(p);
		}
	}

	/// <summary>
	/// Returns the blink copy to white with no dissolve whenever the first effect arrives.
	/// </summary>
	public void ResetMaterial()
	{
		SetMaterialDissolveLerp( 0 );
		SetMaterialColor( Color.white );
	}
	
	public void SetMaterialColor(Color color)
	{
		sharedMaterial.color = color;
	}
	
	/// <summary>
	/// The first 30% of progress moves _DissolveTick from 0.10 to 0.30, and the rest moves
	/// _DissolveLerp from 0 to 1. For example, lerp 0.06 gives tick 0.14 and lerp 0; lerp 0.86
	/// gives tick 0.30 and lerp 0.56 / 0.7 = 0.8.
	/// </summary>
	public void SetMaterialDissolveLerp(float lerp)
	{
		float DissolveBlendFactor 			= 0.3f;
		float DissolveTickFactor  			= 0.10f + (Mathf.Clamp01(lerp / DissolveBlendFactor) * 0.2f);
		float DissolveLerpFactor  			= Mathf.Clamp01((lerp - DissolveBlendFactor) / (1f - DissolveBlendFactor));
		sharedMaterial.SetFloat("_DissolveTick", DissolveTickFactor);
		sharedMaterial.SetFloat("_DissolveLerp", DissolveLerpFactor);
	}
	
	public void SetMaterialDissolveColor(Color color)
	{
		sharedMaterial.SetColor("_DissolveColor", color);
	}	
	
	public void SetMaterialDissolveGlobalPosition(Vector3 position)
	{
		// The three-argument Vector4 leaves w at 0.
		sharedMaterial.SetVector("_DissolvePosition", new Vector4(position.x, position.y, position.z));
	}
	
	public void SetMaterialDissolveScale(float scale)
	{
		sharedMaterial.SetFloat("_DissolveScale", scale);
	}	
	
	/// <summary>
	/// If the first renderer already shows the blink copy, only the reset runs.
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
		

        //reset material to initial state
        ResetMaterial();
    }
	
	/// <summary>
	/// Stops early on a destroyed first renderer or one already on the original; destroyed
	/// renderers in the list are skipped.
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
		

	}

	/// <summary>
	/// Applies a caller-chosen material without touching the effect list, so the next
	/// DeactiveFXMaterial still restores the original.
	/// </summary>
	public void ActiveFXMaterialCustom (Material material) {

		if (rendererList[0].material == material)
			return;

		foreach (Renderer r in rendererList) {
			r.material = material;
		}
		
	}
	
	/// <summary>
	/// Dropping duplicates means each effect is finished only once.
	/// </summary>
	public void RemoveMyselfFX(BombFX.FX fx)
	{
		if(!toremoveFXList.Contains(fx))
			toremoveFXList.Add(fx);
	}
	
	/// <summary>
	/// Begin runs after the material switch and reset.
	/// </summary>
	public void AddFX(BombFX.FX fx)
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
        if ( obj.type == Element.Energy) {
            // Energy hits show sparks for 1.05 s and skip the colour blink; a repeated hit restarts
            // the hide call.
            shockParticle.SetActive(true);
            CancelInvoke("DeactiveShock");
            Invoke("DeactiveShock", 1.05f);
            return;
        }
		bool existingBlinkFoundFlag = false;
		
		// A running dissolve suppresses the blink, and a blink with the same configuration is
		// restarted instead of a second one being added.
		foreach (BombFX.FX entry in activeFXList) {
			if(BombFX.FXColorBlink.CheckIfIsTheSameAndRenew( entry, this, obj.type ))
			{
				existingBlinkFoundFlag = true;
				break;
			}
		}
		
		if(!existingBlinkFoundFlag)
		{
			AddFX(new BombFX.FXColorBlink(this, obj.type));
		}
		
	}
	
	private void OnDeath(Damage cause)
	{
	}

    /// <summary>
    /// Energy hits schedule this; a repeated hit cancels and reschedules it.
    /// </summary>
    private void DeactiveShock()
    {
        shockParticle.SetActive(false);
    }
	
	#endregion
	
	
	#region "BombFX.FX Interface"
	
	/// <summary>
	/// Base for timed effects; with timeSec 0 the effect counts as finished on its first update.
	/// </summary>
	public abstract class FX
	{
		protected BombFX bombFX;
		protected float timeSec;
		protected float timeAcc;
		
		public FX(BombFX bombFX, float timeSec)
		{
			this.bombFX = bombFX;
			this.timeSec = timeSec;
			this.timeAcc = 0;
		}
		
		protected bool IsFinished
		{
			get { return (timeAcc >= timeSec); }
		}
		
		protected float Lerp
		{
			get {
				// Returning 1 once finished avoids dividing by zero. For timeSec 1.5 and timeAcc
				// 0.6, Lerp is 0.4.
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
				this.bombFX.RemoveMyselfFX(this); //When it's finished
		}
			
		public virtual void Begin()
		{
		}
		
		public virtual void Finish()
		{
		}
	}
	
	public class FXColorBlink : FX
	{
		HealthVisualFeedbackConfigurator.ConfiguratorEntry config;
	
		public FXColorBlink(BombFX bombFXp, Element elementp) : base(bombFXp, 0)
		{
			config = HealthVisualFeedbackConfigurator.GetVisualConfiguration(elementp);
	
			timeSec = config.TimeToBlinkSec;
			DoElementalEffect( bombFXp, elementp );
			bombFXp.DoElementalDamage(elementp);
		}
		
		/// <summary>
		/// The bomb has no water effect. Fire follows the head for the blink time, and mud stays 2
		/// s longer than that.
		/// </summary>
		private void DoElementalEffect( BombFX bombFXp, Element elementp )
		{
			if (elementp == Element.Fire) {
				FXInstanceController.InstanciateFollowFire(bombFXp.head.gameObject, config.TimeToBlinkSec);
			} else if (elementp == Element.Earth) {
				FXInstanceController.InstanciateFollowMud(bombFXp.gameObject, config.TimeToBlinkSec+2.0f);
			}
		}
		
		public static bool CheckIfIsTheSameAndRenew(FX entryp, BombFX bombFXp, Element elementp)
		{
			if(entryp is FXDissolve)
				return true;
			
			if(!(entryp is FXColorBlink))
				return false;
			
			FXColorBlink currentFXBlinkForCheck = entryp as FXColorBlink;
			HealthVisualFeedbackConfigurator.ConfiguratorEntry configForCheck = HealthVisualFeedbackConfigurator.GetVisualConfiguration(elementp);
			// The match is by configuration entry, so elements that share an entry renew the same
			// blink.
			if(currentFXBlinkForCheck.config == configForCheck)
			{
				// Resetting timeAcc restarts the duration and the sine phase.
				currentFXBlinkForCheck.timeAcc = 0;
				currentFXBlinkForCheck.DoElementalEffect( bombFXp, elementp );
				
				return true;
			}
			
			return false;

		}
		
		public override void Update (float elapsedSec)
		{
			base.Update (elapsedSec);
			
			if(!IsFinished)
			{
				// For example, BlinkSpeed 10 and timeAcc 0.1 give sin(1) ≈ 0.84, so colorInt ≈
				// 0.92, almost the full element colour.
				float colorInt = Mathf.Sin(timeAcc * config.BlinkSpeed) * 0.5f + 0.5f;
				bombFX.SetMaterialColor(Color.Lerp(Color.white, config.color, colorInt));
			}
		}
	}
	
	/// <summary>
	/// Death effect: blends in the element's texture colour, runs the dissolve over the configured
	/// seconds, then destroys the AI.
	/// </summary>
	public class FXDissolve : FX
	{
		MaterialDeathConfigurator.ConfiguratorEntry config;
		MaterialDeathConfigurator.InnerConfiguration innerconfig;
		Element element;
		AI ai;

		public FXDissolve(BombFX bombFXp, Element elementp, AI aip) : base(bombFXp, 0)
		{
			element = elementp;
			// The entry comes from the fixed EnumType.Fire, and the element picks the inner
			// settings.
			config = MaterialDeathConfigurator.GetVisualConfiguration(Krinkle.EnumType.Fire);
			innerconfig = config.queryByElement(elementp);
			ai = aip;

			if (elementp == Element.Fire) {
				FXInstanceController.InstanciateFollowFire(bombFXp.head.gameObject, innerconfig.seconds);
			} else if (elementp == Element.Water) {
				FXInstanceController.InstanciateIceDeath(bombFXp.CachedTransform.position, bombFXp.CachedTransform.rotation );
			}
			
			// A zero duration makes Begin skip its setup and ends the effect on its first update.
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
			bombFX.SetMaterialDissolveScale(innerconfig.dissolveGranularity);
			bombFX.SetMaterialDissolveColor (innerconfig.color);
			bombFX.SetMaterialDissolveGlobalPosition(bombFX.CachedTransform.position);
		
			bombFX.DoElementalDeathBeginDissolve(element);
		
		}
		
		public override void Update (float elapsedSec)
		{
			base.Update (elapsedSec);	
		
			float flipingTexturesPercentage = 0.2f;
			// The colour blend completes within the first 20% of progress.
			bombFX.SetMaterialColor(Color.Lerp(Color.white, innerconfig.colorTex, Mathf.Clamp01(Lerp/flipingTexturesPercentage)));
			bombFX.SetMaterialDissolveLerp(Lerp);
		}
		
		public override void Finish ()
		{
			// The AI is destroyed before listeners hear the finish event.
			ai.Destroy();
			bombFX.DoElementalDeathFinishDissolve(element);
		}
	}
	#endregion
}
