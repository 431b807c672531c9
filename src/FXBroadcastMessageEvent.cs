/*
 * Each time the event starts, it passes messageEventId and messageData to
 * FXManager.BroadMessageToAllListeners.
 */
using UnityEngine;

[System.Serializable]
[FXEvent(typeof(FXMessageTrack))]
public class FXBroadcastMessageEvent : FXEvent
{
	public string messageEventId = "OnTestMessage";
	public string messageData = string.Empty;

	public FXBroadcastMessageEvent()
	{
	}
	
	public override void StartEvent()
	{
		FXManager.Instance.BroadMessageToAllListeners(messageEventId, messageData);
	}
}
