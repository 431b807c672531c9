/*
 * Drives a track's legacy Animation by sampling its clip at the time since the trigger. It uses
 * the animation track's isAnimPlaying flag to mark when playback starts, finishes or is reset.
 */
using System;
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXAnimationTrack))]
public class FXPlayAnimationEvent : FXEvent 
{
	private Animation anim;
	private FXAnimationTrack animTrack;
	
	public FXPlayAnimationEvent()
	{
	}
	
	public override void ResetEvent ()
	{
		if (animTrack)
		{
			animTrack.isAnimPlaying = false;
		}
	}
	
	public override void StartEvent()
	{
		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			anim = parentTrack.PrefabInstance.GetComponent<Animation>();
			
			if (anim != null)
			{
				animTrack = parentTrack as FXAnimationTrack;
				animTrack.isAnimPlaying = true;
			}
		}
	}
	
	public override void UpdateEvent (float t)
	{
		if (anim != null && animTrack && animTrack.isAnimPlaying)
		{
			float deltaTime = t - TriggerTime;
			// The pose is sampled directly rather than played, so updating at time t shows the
			// clip frame at t minus TriggerTime.
			anim.clip.SampleAnimation(parentTrack.PrefabInstance, deltaTime);

			// if animation is done playing, update the flag
			if (deltaTime >= anim.clip.length)
			{
				animTrack.isAnimPlaying = false;
			}
		}
	}
}
