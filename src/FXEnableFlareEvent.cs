using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXFlareTrack))]
public class FXEnableFlareEvent : FXEvent
{
	public bool flareEnabled = true;
	
	[System.NonSerialized]
	private ProFlare currentFlare;
	
	public FXEnableFlareEvent()
	{
	}
	
	public override void StartEvent()
	{
		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			// The flare is looked up and cached for later starts and resets, and looked up again when the instance changes.
			if (currentFlare == null || currentFlare.gameObject != parentTrack.PrefabInstance.gameObject)
			{
				currentFlare = parentTrack.PrefabInstance.GetComponent<ProFlare>();
			}
			
			currentFlare.enabled = flareEnabled;
		}
	}
	
	public override void ResetEvent ()
	{
		if (parentTrack != null && parentTrack.PrefabInstance != null)
		{
			// Reset disables a flare only if an earlier start cached one; otherwise it does
			// nothing.
			if (currentFlare != null)
			{
				currentFlare.enabled = false;
			}
		}
	}
}
