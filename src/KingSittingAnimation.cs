/*
 * Animates the seated king from KingSittingAI events and from the static GameCycle end-of-game
 * events. Awake subscribes the handlers and sets wrap modes, and OnEnable picks the opening clip.
 * Each attack handler cross-fades one clip, and OnIdle randomly inserts an idle variant before
 * returning to the looping idle. Wind attacks also spawn the tornado prefab at the position the AI
 * passes in.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KingSittingAnimation : MonoBehaviour 
{
	#region Public Properties
	// Animations
	public AnimationClip idle;
	public AnimationClip idleBad;
	public AnimationClip idleGood;
	public AnimationClip idleInvoke;
	public AnimationClip quake;
	public AnimationClip rain;
	public AnimationClip wind;
	public AnimationClip presentation;

	public List<GameObject> particlesList;
	public GameObject tornado;

	#endregion
	
	#region Fields
	private Animation animationComponent;
	public KingSittingAI ai;
	private Vector3 tornadoPos;
	#endregion

	//--------------------------------------------------------------
	//	First Initializations
	//--------------------------------------------------------------
	#region Delegate Subscriptions
	void Awake() 
	{
		ai.OnDrawIdle += OnIdle;
		ai.OnQuakeAttack += OnQuakeAttack;
		ai.OnRainAttack += OnRainAttack;
		ai.OnWindAttack += OnWindAttack;
		
		// GameCycle events are static, so OnDestroy must remove these handlers or the static
		// delegates keep referencing this component after it is destroyed.
		GameCycle.OnGameFinished += OnGameFinished;
		GameCycle.OnGameUnloaded += OnGameFinished;
		
		animationComponent = GetComponent<Animation>();
		
		//Animation CLIP WRAP MODE INITIALIZATION
		animationComponent.wrapMode = WrapMode.ClampForever;
		
		animationComponent[idle.name].wrapMode = WrapMode.ClampForever;
		
		animationComponent[idleBad.name].wrapMode = WrapMode.Once;
		animationComponent[idleGood.name].wrapMode = WrapMode.Once;
		animationComponent[idleInvoke.name].wrapMode = WrapMode.Once;
		animationComponent[quake.name].wrapMode = WrapMode.Once;
		animationComponent[rain.name].wrapMode = WrapMode.Once;
		animationComponent[wind.name].wrapMode = WrapMode.Once;

		animationComponent[presentation.name].wrapMode = WrapMode.Once;
	}

	void OnEnable() 
	{
		// With no current wave, or any wave ID other than 41, the king starts straight in idle.
		// Wave 41 plays the presentation at once, with idle queued after it.
		if (GameManager.LevelManager.CurrentWave != null)
		{
			if (GameManager.LevelManager.CurrentWave.ID == 41)
			{
				RaltazoInput.Instance.OnBossPresentation = true;
				animationComponent.Play(presentation.name);
				animationComponent.CrossFadeQueued(idle.name,0.15f);
			}
			else
			{
				animationComponent.CrossFade(idle.name,0.15f);
			}
		}
		else
		{
			animationComponent.CrossFade(idle.name,0.15f);
		}

	}
	
	void OnDestroy()
	{
		ai.OnDrawIdle -= OnIdle;
		ai.OnQuakeAttack -= OnQuakeAttack;
		ai.OnRainAttack -= OnRainAttack;
		ai.OnWindAttack -= OnWindAttack;
		
		GameCycle.OnGameFinished -= OnGameFinished;
		GameCycle.OnGameUnloaded -= OnGameFinished;
	}
	#endregion

	void OnPresentationFinished()
	{
		ai.FinishedPresentation();
	}

	#region Callbacks
	void OnGameFinished() 
	{
		// A stage victory picks idleBad and a loss picks idleGood. The chosen clip is switched
		// from Once to ClampForever so it holds its last frame instead of ending.
		if (GameManager.StageVictory) 
		{
			animationComponent[idleBad.name].wrapMode = WrapMode.ClampForever;
			animationComponent.CrossFade(idleBad.name, 0.15f);
		}
		else 
		{
			animationComponent[idleGood.name].wrapMode = WrapMode.ClampForever;
			animationComponent.CrossFade(idleGood.name, 0.15f);
		}
	}
	
	private void OnQuakeAttack() 
	{
		animationComponent.CrossFade(quake.name, 0.15f);
	}
	
	private void OnRainAttack() 
	{
		animationComponent.CrossFade(rain.name, 0.15f);
	}
	
	private void OnWindAttack(Vector3 pos) 
	{
		animationComponent.CrossFade(wind.name, 0.15f);
		tornadoPos = pos;
		InstatiateTornado();
	}

	private void OnIdle() 
	{
		// The int overload excludes the upper bound, so the roll is 0 to 4. Values 0, 1 and 2 each
		// play a variant and then queue idle, while 3 and 4 fall to plain idle, so 2 in 5 calls
		// just keep idling.
		int randInvoke = UnityEngine.Random.Range(0, 5);
		
		switch (randInvoke) 
		{
		case 0:
			animationComponent.CrossFade(idleBad.name, 0.15f);
			animationComponent.CrossFadeQueued(idle.name, 0.15f);
			break;

		case 1:
			animationComponent.CrossFade(idleGood.name, 0.15f);
			animationComponent.CrossFadeQueued(idle.name, 0.15f);
			break;

		case 2:
			animationComponent.CrossFade(idleInvoke.name, 0.15f);
			animationComponent.CrossFadeQueued(idle.name, 0.15f);
			break;

		default:
			animationComponent.CrossFade(idle.name, 0.15f);
		break;
		}
	}
	
	#endregion
	
	#region Particle Functions
	void InstatiateTornado() 
	{
		Instantiate(tornado, tornadoPos, tornado.transform.localRotation);
	}
	
	GameObject GetParticle(string particleName) 
	{
		// Returns the first list entry whose name matches, or a new empty GameObject when none
		// does.
		GameObject p = new GameObject();
		
		foreach (GameObject particle in particlesList) 
		{
			if (particle.name == particleName) 
			{
				p = particle;
				break;
			}
		}

		return p;
	}
	
	#endregion
}
