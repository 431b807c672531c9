/*
 * Gives callers int-indexed methods that start or stop entries of three inspector-assigned arrays:
 * particle systems, Animation components and UIFXController objects. Each method checks the index
 * against its array's length and skips null slots. Only the controller methods log an error for a
 * bad index or a null slot; the particle and animation methods return silently.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimationEventFXTrigger : MonoBehaviour 
{
	public ParticleSystem[] Particles;
	public Animation[] Animations;
	public Melreno.UI.UIFXController[] FXControllers;

	public virtual void PlayParticle(int index)
	{
		if(index >= 0 && index < Particles.Length)
		{
			ParticleSystem ps = Particles[index];
			// Play(true) and Stop(true) also act on every child particle system under this one.
			if(ps != null)
				ps.Play(true);
		}
	}

	public virtual void StopPartcle(int index)
	{
		if(index >= 0 && index < Particles.Length)
		{
			ParticleSystem ps = Particles[index];
			if(ps != null)
				ps.Stop(true);
		}
	}

	public void PlayAnimation(int index)
	{
		if(index >= 0 && index < Animations.Length)
		{
			Animation a = Animations[index];
			if(a != null)
			{
				// The Animation is fetched again from the entry's GameObject before being played,
				// rather than the array entry being played directly.
				Animation anim = a.GetComponent<Animation>();
				anim.Play();
			}
		}
	}

	public void PlayEC(int index)
	{
		if(index >= 0 && index < FXControllers.Length)
		{
			if(FXControllers[index] != null)
				FXControllers[index].PlayEC();
			else
				Debug.LogError("FXController at index is null: " + index);
		}
		else
			Debug.LogError("Invalid index: " + index);
	}
	
	public void StopEC(int index)
	{
		if(index >= 0 && index < FXControllers.Length)
		{
			if(FXControllers[index] != null)
				FXControllers[index].StopEC();
			else
				Debug.LogError("FXController at index is null: " + index);
		}
		else
			Debug.LogError("Invalid index: " + index);
	}
}
