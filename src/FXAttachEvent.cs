/*
 * When the event starts, enables or disables the FXTransform on the track's prefab instance to
 * match attach.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXParticleTrack))]
[FXEvent(typeof(FXDynamicLightTrack))]
public class FXAttachEvent : FXEvent
{
	public bool attach = true;

	public FXAttachEvent()
	{
	}
	
	public override void StartEvent()
	{
		FXTransform transformScript = parentTrack.PrefabInstance.GetComponent<FXTransform>();
		transformScript.enabled = attach;
	}
}
