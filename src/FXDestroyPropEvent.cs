/*
 * When the event starts, asks the prop manager to unregister the prop whose id is propId.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXPropTrack))]
public class FXDestroyPropEvent : FXEvent
{
	public string propId = string.Empty;

	public FXDestroyPropEvent()
	{
	}
	
	public override void StartEvent()
	{
		FXPropManager.Instance.UnRegisterPropById(propId);
	}
}
