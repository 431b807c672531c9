/*
 * Moves every live particle of this object's ParticleSystem in a straight line toward a target
 * point, then runs a callback. LerpTo records each particle's start position, and the _lerp
 * coroutine rewrites all positions once per frame.
 */
using System.Collections;
using UnityEngine;

public class ParticleLerp : MonoBehaviour
{
	ParticleSystem ps = null;
	ParticleSystem.Particle[] m_Particles = null;
	Vector3[] m_SourcePosition = null;
	Vector3 target = Vector3.zero;
	float currentTime = 0f;
	float targetTime = 1.0f;
	
	public void LerpTo (Vector3 po, System.Action cb)
	{
		ps = GetComponent<ParticleSystem> ();
		m_Particles = new ParticleSystem.Particle[ps.maxParticles];
		m_SourcePosition = new Vector3[ps.maxParticles];
		int numParticles = ps.GetParticles (m_Particles);
		for(int i = 0; i < m_Particles.Length; i++)
		{
			m_SourcePosition[i] = m_Particles[i].position;	
		}
		
		StartCoroutine(_lerp(po , cb));	
	}
	IEnumerator _lerp (Vector3 pos , System.Action cb)
	{
		target = pos;
		currentTime = 0f;
		bool done = false;
		while(!done)
		{
			int numParticlesAlive = ps.GetParticles (m_Particles);
			
			for(int i = 0; i < numParticlesAlive; i++)
			{
				// Vector3.Lerp clamps t to 0..1, so once currentTime passes targetTime (1 s) every
				// particle sits on the target; the loop ends only when no particles remain alive.
				m_Particles[i].position = Vector3.Lerp(m_SourcePosition[i],target, (currentTime/targetTime));
			}
			ps.SetParticles(m_Particles, numParticlesAlive);
			currentTime += Time.deltaTime;
			if(numParticlesAlive == 0) done = true;
			yield return null;	
		}
		
		if (cb != null) cb ();
		yield return 0;
	}
	
}
