/*
 * When the event starts, it optionally clears particles and turns off emission on the instance's
 * root ParticleSystem and on every ParticleSystem found beneath it.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXParticleTrack))]
public class FXResetParticleEvent : FXEvent
{
	public bool clearParticle = false;
	public bool stopParticle = true;

	public FXResetParticleEvent()
	{
	}
	
	public override void StartEvent()
	{
		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			ParticleSystem ps = parentTrack.PrefabInstance.GetComponent<ParticleSystem>();
			
			if (ps == null)
				return;

			// GetComponentsInChildren also returns the root system, so the root is cleared or
			// stopped twice.
			ParticleSystem[] ps_children = parentTrack.PrefabInstance.GetComponentsInChildren<ParticleSystem>();
			
			if (ps != null)
			{
				if (clearParticle)
				{
					ps.Clear(true);
					
					for (int i=0; i < ps_children.Length; i++)
					{
						ps_children[i].Clear(true);
					}
				}

				if (stopParticle)
				{
					ps.enableEmission = false;

					for (int i=0; i < ps_children.Length; i++)
					{
						ps_children[i].enableEmission = false;
					}
				}
			}
		}
	}
}
