/*
 * Checks small helper components: timers that deactivate, re-enable colliders or destroy;
 * animation helpers that pick clips; particle switches; tween message senders; a billboard; and
 * recursive activation. Most objects are built inactive, given their fields and only then
 * activated, so each helper starts with its setup in place. Time is advanced in fixed 0.25 s
 * frames, and each check is pinned to one frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HelperTests : EngineTest {

	/// <summary>Receives the tween messages that the enable helpers send.</summary>
	class TweenProbe : MonoBehaviour {
		/// <summary>
		/// Records the Reset and Play messages in the order they arrive. SendMessage also reaches
		/// these private methods.
		/// </summary>
		public List<string> calls = new List<string>();
		void Reset() { calls.Add("Reset"); }
		void Play(bool forward) { calls.Add("Play " + forward); }
	}

	/// <summary>An inactive object with an Animation of the given clips and the helper T.</summary>
	static T Animated<T>(params AnimationClip[] clips) where T : MonoBehaviour {
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.AddComponent<Animation>().clips.AddRange(clips);
		return go.AddComponent<T>();
	}

	[Fact]
	public void TimersDisableRestoreCollidersAndDestroy() {
		GameObject teleport = new GameObject("Teleport");
		teleport.AddComponent<TeleportAutoDisable>();
		GameObject wall = new GameObject("Wall");
		wall.SetActive(false);
		BoxCollider box = wall.AddComponent<BoxCollider>();
		wall.AddComponent<TimedColliderEnabled>().duration = 0.5f;
		wall.SetActive(true);
		GameObject label = new GameObject("Label");
		label.AddComponent<AutoDestroyGUI>().timeSec = 1;

		// At t = 0.5 the wall's collider is still disabled and the teleport is still active.
		Engine.Run(0.5f, 0.25f);
		Assert.True(!box.enabled && teleport.activeSelf);
		// At t = 0.75 the collider is back on and its helper has disabled itself. At t = 1.0 the
		// teleport has deactivated. The label, with timeSec 1, is only gone at t = 1.25.
		Engine.Step(0.25f);
		Assert.True(box.enabled && !wall.GetComponent<TimedColliderEnabled>().enabled);
		Engine.Step(0.25f);
		Assert.True(!teleport.activeSelf && !Gone(label));
		Engine.Step(0.25f);
		Assert.True(Gone(label));
	}

	[Fact]
	public void AnimationHelpersSetWrapModesAndPlayTheirClips() {
		PowerUpAnimation power = Animated<PowerUpAnimation>(new AnimationClip("standing", 1), new AnimationClip("pressed", 0.5f));
		Animation powerAnim = power.GetComponent<Animation>();
		power.standing = powerAnim.clips[0];
		power.pressed = powerAnim.clips[1];
		ClickAnimation click = Animated<ClickAnimation>(new AnimationClip("walk", 1), new AnimationClip("attack", 0.5f));
		Animation clickAnim = click.GetComponent<Animation>();
		click.walk = clickAnim.clips[0];
		click.attack = clickAnim.clips[1];
		Animation loopAnim = Animated<AnimationLoop>(new AnimationClip("idle", 0.5f)).GetComponent<Animation>();
		AdjustParticle adjust = Animated<AdjustParticle>(new AnimationClip("AdjustParticleAnimation", 2));
		adjust.animationComponent = adjust.GetComponent<Animation>();
		adjust.gameObject.AddComponent<ParticleSystem>().enableEmission = false;
		foreach (Component c in new Component[] { power, click, loopAnim, adjust }) c.gameObject.SetActive(true);

		powerAnim.Play("standing");
		loopAnim.Play("idle");
		// ClickAnimation starts walk on its own once active, unlike the other clips, which are
		// played explicitly just above.
		Assert.True(clickAnim.IsPlaying("walk"));
		Engine.Run(1.5f, 0.25f);
		Assert.True(powerAnim.IsPlaying("standing") && clickAnim.IsPlaying("walk") && loopAnim.IsPlaying("idle"));

		// The 0.5 s pressed clip replaces standing and is not followed by standing again, so after
		// 0.75 s nothing plays. The attack clip hands back to walk.
		power.SendMessage("OnTap");
		click.OnAttack();
		Assert.True(powerAnim.IsPlaying("pressed") && !powerAnim.IsPlaying("standing"));
		Assert.True(clickAnim.IsPlaying("attack") && !clickAnim.IsPlaying("walk"));
		Engine.Run(0.75f, 0.25f);
		Assert.False(powerAnim.isPlaying);
		Assert.True(clickAnim.IsPlaying("walk"));

		// A negative cast turns emission on and stops the animation.
		adjust.Cast(-0.5f);
		Assert.True(adjust.GetComponent<ParticleSystem>().enableEmission && !adjust.animationComponent.isPlaying);
	}

	[Fact]
	public void ParticleSwitchesMessagesBillboardAndActivationHelpers() {
		GameObject gems = new GameObject("Gems");
		gems.SetActive(false);
		List<ParticleSystem> particles = Enumerable.Range(0, 4).Select(i => new GameObject("P" + i).AddComponent<ParticleSystem>()).ToList();
		ParticleAnimation lights = gems.AddComponent<ParticleAnimation>();
		lights.particles = particles;
		gems.SetActive(true);
		// Reads the emission of the first four particles as a bit string, ignoring any entries
		// appended later.
		string State() { return string.Concat(particles.Take(4).Select(p => p.enableEmission ? "1" : "0")); }
		Assert.Equal("0000", State());
		// EnableNParticles(1) lights indices 0 and 1, and 9 lights all four. Indices past the end,
		// as in DisableParticle(9) and EnableParticle(9), change nothing.
		lights.EnableNParticles(1);
		Assert.Equal("1100", State());
		lights.EnableNParticles(9);
		lights.DisableParticle(0);
		lights.DisableParticle(9);
		Assert.Equal("0111", State());
		lights.DisableAllParticles();
		// EnableLastNParticles(1) lights only index 3, then index 1 is added.
		lights.EnableLastNParticles(1);
		lights.EnableParticle(1);
		lights.EnableParticle(9);
		Assert.Equal("0101", State());
		// DisableAllParticles still clears all four with a null entry in the list.
		particles.Add(null);
		lights.DisableAllParticles();
		Assert.Equal("0000", State());

		GameObject image = new GameObject("Image");
		image.SetActive(false);
		TweenProbe imageProbe = image.AddComponent<TweenProbe>();
		ChangeImageAnimation change = image.AddComponent<ChangeImageAnimation>();
		change.Played = true;
		image.SetActive(true);
		change.FadeOut();
		// With Played set before activation, the probe sees Reset and Play(true), then Play(false)
		// from FadeOut, which also clears Played.
		Assert.Equal(new[] { "Reset", "Play True", "Play False" }, imageProbe.calls);
		Assert.False(change.Played);
		GameObject tween = new GameObject("Tween");
		tween.AddComponent<TweenProbe>();
		tween.AddComponent<EnableTween>();
		Assert.Equal(new[] { "Reset", "Play True" }, tween.GetComponent<TweenProbe>().calls);
		// With no receiver, EnableTween logs nothing, while ChangeImageAnimation logs one error
		// for each of its two messages.
		new GameObject("Bare").AddComponent<EnableTween>();
		Assert.Equal("", Log.ToString());
		new GameObject("Bare").AddComponent<ChangeImageAnimation>();
		Assert.Equal("Error: SendMessage Reset has no receiver!\nError: SendMessage Play has no receiver!\n", Log.ToString().Replace("\r", ""));

		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		cam.transform.position = new Vector3(10, 0, 0);
		Billboard board = new GameObject("Board").AddComponent<Billboard>();
		board.cam = cam;
		Engine.Step(0.1f);
		// From the origin, a camera at (10, 0, 0) turns the board's forward to +x within one
		// frame.
		Assert.True(board.transform.forward == Vector3.right);

		Transform root = new GameObject("Root").transform, kept = new GameObject("Kept").transform;
		Transform keptChild = new GameObject("KeptChild").transform, other = new GameObject("Other").transform;
		kept.parent = other.parent = root;
		keptChild.parent = kept;
		// Deactivates root and other, but leaves kept and its child active.
		Tools.SetActiveRecursivelyIgnore(root, new[] { kept }, false);
		Assert.Equal(new[] { false, true, true, false }, new[] { root, kept, keptChild, other }.Select(t => t.gameObject.activeSelf));
	}
}
