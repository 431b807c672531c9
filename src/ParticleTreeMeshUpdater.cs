/*
 * Pins emerald particles to the tree's gem locator points. Start finds the emerald ParticleSystem
 * and collects every child transform whose name contains GemLocator. PopulateTree only raises a
 * flag; the next LateUpdate emits the burst, and every frame LateUpdate moves each alive particle
 * onto a locator position.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleTreeMeshUpdater : MonoBehaviour 
{
	public ParticleSystem ps;
	private ParticleSystem.Particle[] m_Particles;
	List<GameObject> gemLocators = new List<GameObject>();

	public int MaxParticles = 18; 
	private int NumLocators;
	private int NumParticles;
	public bool requestPopulateTree = false;
	// Use this for initialization
	void Start () 
	{
		GameObject emeralds = GameObject.Find("fx_p_emeralds_full");
		if(emeralds != null)
			ps = emeralds.GetComponent<ParticleSystem>();
		gemLocators.Clear();
		Transform[] treeTransforms = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in treeTransforms)
		{
			if(t.name.Contains("GemLocator"))
				gemLocators.Add(t.gameObject);
		}
		NumLocators = gemLocators.Count;
	}
	public void ClearParticles()
	{
		ps.Clear(true);

	}
	public void PopulateTree(bool subscribed)
	{
		if(subscribed)
		{
			// Subscribed players get the larger burst, and MaxParticles stays at 35 for later
			// calls.
			MaxParticles = 35;
		}
		requestPopulateTree = true;
	}
	void InitializeIfNeeded ()
	{
		// This runs on the first LateUpdate because m_Particles is still null. After that,
		// LateUpdate allocates the array at ps.maxParticles, so the check fails. Capacity becomes
		// one particle per locator.
		if (m_Particles == null || m_Particles.Length < ps.maxParticles)
		{
			ParticleSystem.EmissionModule emitter = ps.emission;
			emitter.enabled = true;
			ps.maxParticles = gemLocators.Count;	
		}		
	}
	// Update is called once per frame
	void LateUpdate () 
	{
		if(ps == null) return;
			InitializeIfNeeded ();
			if(requestPopulateTree)
			{
				requestPopulateTree = false;	
				
				ps.Emit (MaxParticles);
				
			}
				m_Particles = new ParticleSystem.Particle[ps.maxParticles];
				int numParticlesAlive = ps.GetParticles (m_Particles);
				for(int p = 0; p < numParticlesAlive; p++)
				{
					int locatorIndex = p;
					if(p >= gemLocators.Count)
					{
						p -= gemLocators.Count;
					}
					m_Particles[p].position = gemLocators[locatorIndex].transform.position;
				}
				ps.SetParticles(m_Particles, numParticlesAlive);
	}
}
