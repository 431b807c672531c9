/*
 * In play mode, relays the OpenChest and SpawnChest FX events to this GameObject as OnChestOpened
 * and OnChestFall messages, without requiring a receiver.
 */
using UnityEngine;

public class FXRewardChestEventListener : FXMessageListener 
{
	[FXEventMessage("OpenChest")]
	public void TriggerChestOpened()
	{
		if(Application.isPlaying)
			gameObject.SendMessage("OnChestOpened", SendMessageOptions.DontRequireReceiver);
	}

	[FXEventMessage("SpawnChest")]
	public void TriggerChestFall()
	{
		if(Application.isPlaying)
			gameObject.SendMessage("OnChestFall", SendMessageOptions.DontRequireReceiver);
	}
}
