/*
 * Switches a track's PointLightController on or off when the event starts. Outside play mode, it
 * also advances the light by the time since the trigger, so editor scrubbing shows it.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXDynamicLightTrack))]
public class FXDynamicLightEvent : FXEvent
{
	public bool lightEnabled = true;
	
	public FXDynamicLightEvent()
	{
		
	}
	
	public override void StartEvent()
	{
		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			PointLightController plc = parentTrack.PrefabInstance.GetComponent<PointLightController>();
			
			if (plc != null)
			{
				// In the editor, the controller's preview flag is raised before the light is
				// enabled.
				if (!Application.isPlaying) 
				{
					plc.enablePreview = true;
				}
				
				plc.enabled = lightEnabled;
				plc.updateLight = lightEnabled;
			}
		}
	}
	
	public override void UpdateEvent (float t)
	{
		if (!Application.isPlaying && parentTrack.PrefabInstance != null)
		{
			// Elapsed time since the trigger; for example, t 2.0 with TriggerTime 1.5 simulates
			// 0.5.
			float deltaTime = t - TriggerTime;
			parentTrack.PrefabInstance.GetComponent<PointLightController>().Simulate(deltaTime);
		}
	}
}
