/*
 * Cast turns particle emission on, jumps the clip to the fraction given by length, samples that
 * pose and stops, leaving the object posed there.
 */
using UnityEngine;

public class AdjustParticle : MonoBehaviour
{
	public Animation animationComponent;

	string clipName = "AdjustParticleAnimation";

	public void Cast(float length)
	{
		animationComponent.GetComponent<ParticleSystem>().enableEmission = true;
		animationComponent.Play(clipName);
		animationComponent[clipName].normalizedTime = Mathf.Max(Mathf.Abs(length),0);
		animationComponent.Sample();
		animationComponent.Stop(clipName);
	}
}
