/*
 * On a TriggerAnimation FX event in play mode, plays this object's Animation, using the named clip
 * or else the default one.
 */
using UnityEngine;
using BELNEZA.Client.Gamedata;

public class FXAnimationListener : FXMessageListener 
{
	
	[FXEventMessage("TriggerAnimation")]
	public void TriggerAnimation(string animClip ="")
	{
		if(Application.isPlaying)
		{
			Animation a = GetComponent<Animation>();
			if(string.IsNullOrEmpty(animClip))
				a.Play();
			else
				a.Play(animClip);
		}
	}
}
