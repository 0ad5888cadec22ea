/*
 * Switches emission on a list of particle systems by index, by range or all at once; every
 * emission starts off.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleAnimation : MonoBehaviour 
{
	public List<ParticleSystem> particles;

	void Awake()
	{
		DisableAllParticles();
	}

	public void EnableParticle( int particle )
	{
		if( particles.Count <= particle )
			return; 

		particles[ particle ].enableEmission = true;
	}

	public void EnableAllParticles()
	{
		foreach( ParticleSystem p in particles )
		{
			p.enableEmission = true;
		}
	}
	
	public void EnableNParticles( int n)
	{

		// Enables indices 0 through n inclusive, capped at the last index; for example, n 2 with
		// five systems enables 0, 1 and 2.
		int count = Mathf.Min( particles.Count - 1,  n );
		for( int i = 0; i <= count; i++ )
		{
			particles[i].enableEmission = true;
		}
	}
	
	public void EnableLastNParticles( int n )
	{
		// Counts n back from the end, so n 2 with five systems enables 3 and 4, and n above the
		// count enables all.
		int count = Mathf.Max( particles.Count - n, 0 );
		for( int i = count; i < particles.Count; i++ )
		{
			particles[i].enableEmission = true;
		}
	}

	public void DisableParticle( int particle )
	{
		if( particles.Count <= particle )
			return; 

		particles[ particle ].enableEmission = false;
	}

	public void DisableAllParticles()
	{
		foreach( ParticleSystem p in particles )
		{
			if( p != null )
				p.enableEmission = false;
		}
	}

}
