/*
 * Checks the timed and target-following particle effect components. Each test builds bare objects,
 * steps the engine in fixed 0.25 s frames, then checks which objects or components are destroyed,
 * which particles stop and which pooled objects go back to the cache. Emitter is the only shared
 * helper, and each test builds all of its own objects.
 */
using UnityEngine;
using Xunit;

public class EffectTests : EngineTest {

	/// <summary>
	/// Returns the effect component of type T on a new active object named name, which also carries
	/// a ParticleSystem so the tests can check playing and emission on it.
	/// </summary>
	static T Emitter<T>(string name) where T : FXInstance {
		GameObject go = new GameObject(name);
		go.AddComponent<ParticleSystem>();
		return go.AddComponent<T>();
	}

	[Fact]
	public void TimedEffectsGoBackToThePoolOrDropOnlyTheirComponent() {
		GameObject sparkPrefab = Engine.NewPrefab("Spark");
		sparkPrefab.AddComponent<FXToTime>().timeToRemoveSec = 1;
		// The cache holds one Spark and activates it on spawn, so the spark below is the pooled
		// instance whose FXToTime should park it again.
		Spawner spawner = Scenes.BuildSpawner(new Spawner.ObjectCache { prefab = sparkPrefab, cacheSize = 1, activateOnSpawn = true });
		GameObject spark = Spawner.Spawn(sparkPrefab, Vector3.zero, Quaternion.identity);
		FXToTime plain = new GameObject("Plain").AddComponent<FXToTime>();
		plain.timeToRemoveSec = 1;
		GameObject target = new GameObject("Target");
		FXPoolEmitterFollowToTime aura = Emitter<FXPoolEmitterFollowToTime>("Aura");
		aura.target = target;
		aura.timeToRemoveSec = 1;
		GameObject auraObject = aura.gameObject;

		// Steps 0.5 s in 0.25 s frames. Restarting the spark's timer here moves its due time from
		// 1.0 to 1.5 s, while the other two timers stay due at 1.0 s.
		Engine.Run(0.5f, 0.25f);
		target.transform.position = new Vector3(3, 0, 0);
		spark.GetComponent<FXToTime>().ResetInvoke();
		Engine.Run(0.75f, 0.25f);

		// t = 1.25: the timers started on the first frame are due, the restarted one is not.
		Assert.True(Gone(plain.gameObject) && Gone(aura) && !Gone(auraObject));
		// The pooled aura drops only its own component. Its object stays where the target last
		// was, with its particles stopped.
		Assert.Equal(new Vector3(3, 0, 0), auraObject.transform.position);
		Assert.False(auraObject.GetComponent<ParticleSystem>().isPlaying);
		// At t = 1.25 the restarted spark is still in use. One more frame reaches 1.5 s, and it is
		// then reparented to the cache and deactivated.
		Assert.Same(spawner.inUseStorage, spark.transform.parent);
		Engine.Step(0.25f);
		Assert.True(spark.transform.parent == spawner.cacheStorage && !spark.activeSelf);
	}

	[Fact]
	public void FollowToDeathEffectsFollowTheTargetAndEndWithTheirParticles() {
		GameObject target = new GameObject("Target");
		FXEmitterFollowToDeath toDeath = Emitter<FXEmitterFollowToDeath>("Trail");
		FXPoolEmitterFollowToDeath glow = Emitter<FXPoolEmitterFollowToDeath>("Glow");
		toDeath.target = glow.target = target;
		GameObject trail = toDeath.gameObject, glowObject = glow.gameObject;
		GameObject burst = Emitter<FXEmitterToEmissionEnd>("Burst").gameObject;
		burst.GetComponent<ParticleSystem>().loop = false;
		burst.GetComponent<ParticleSystem>().duration = 0.5f;

		// A rotation as well as a position is set, so following is checked for both. The pooled
		// glow is checked for position only.
		target.transform.position = new Vector3(1, 2, 3);
		target.transform.rotation = Quaternion.Euler(0, 90, 0);
		Engine.Run(0.5f, 0.25f);
		Assert.True(trail.transform.position == target.transform.position && trail.transform.rotation == target.transform.rotation);
		Assert.True(glowObject.transform.position == target.transform.position);

		// Deactivating the target ends the followers. After one frame the trail has stopped but
		// still shows live particles. The pooled glow has lost its component. The burst does not
		// depend on the target.
		target.SetActive(false);
		Engine.Step(0.25f);
		ParticleSystem trailParticles = trail.GetComponent<ParticleSystem>();
		Assert.True(!trailParticles.isPlaying && trailParticles.particleCount > 0);
		Assert.True(Gone(glow) && !glowObject.GetComponent<ParticleSystem>().isPlaying);
		Assert.False(Gone(burst));

		// After 1.5 s more, the trail and the non-looping 0.5 s burst are destroyed once their
		// particles end. The pooled glow's object is never destroyed.
		Engine.Run(1.5f, 0.25f);
		Assert.True(Gone(trail) && Gone(burst) && !Gone(glowObject));
	}

	[Fact]
	public void FollowToTimeStopsEmittingThenGoesWithItsMarker() {
		GameObject target = new GameObject("Krinkle");
		target.transform.position = new Vector3(2, 0, 0);
		FXEmitterFollowToTime emitter = Emitter<FXEmitterFollowToTime>("Trail");
		emitter.target = target;
		emitter.offset = new Vector3(0, 1, 0);
		emitter.timeToRemoveSec = 1;
		GameObject fx = emitter.gameObject;
		int ended = 0;
		emitter.OnDestroy += () => ended++;
		// The marker links the target to the emitter. A marker given null removes itself after the
		// first frame, as checked below.
		target.AddComponent<FXEmitterFollowToTimeMarker>().SetEmitterToFollowUp(emitter);
		GameObject lone = new GameObject("Lone");
		lone.AddComponent<FXEmitterFollowToTimeMarker>().SetEmitterToFollowUp(null);

		Engine.Step(0.25f);
		// The offset (0, 1, 0) is added to the target's (2, 0, 0).
		Assert.Equal(new Vector3(2, 1, 0), fx.transform.position);
		Assert.Null(lone.GetComponent<FXEmitterFollowToTimeMarker>());

		// At t = 1.5, past timeToRemoveSec, emission has stopped. The object, its OnDestroy event
		// and the target's marker are all still untouched.
		Engine.Run(1.25f, 0.25f);
		ParticleSystem particles = fx.GetComponent<ParticleSystem>();
		Assert.True(!particles.isPlaying && !particles.enableEmission && !Gone(fx) && ended == 0);
		Assert.NotNull(target.GetComponent<FXEmitterFollowToTimeMarker>());

		// By t = 2.5 the emitter object is destroyed and OnDestroy has fired exactly once. The
		// marker is removed from the target, but the target itself survives.
		Engine.Run(1f, 0.25f);
		Assert.True(Gone(fx) && ended == 1 && !Gone(target));
		Assert.Null(target.GetComponent<FXEmitterFollowToTimeMarker>());
	}
}
