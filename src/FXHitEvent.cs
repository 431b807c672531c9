/*
 * When the event starts with a track set, it casts the track's container to Move and calls
 * FireHitEvent on it.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXHitTrack))]
public class FXHitEvent : FXEvent
{
	public float hitPercentage;
	
	public FXHitEvent()
	{
	}
	
	public override void StartEvent()
	{
		if (parentTrack != null)
		{
			Move moveContainer = parentTrack.parentContainer as Move;
			
			moveContainer.FireHitEvent();
		}
	}
}
