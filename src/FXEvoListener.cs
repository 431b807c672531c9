/*
 * Receives the OnMoveFXEvent FX message, and its handler performs no action.
 */
using UnityEngine;
using BELNEZA.Client.Gamedata;

public class FXEvoListener : FXMessageListener 
{
	[FXEventMessage("OnMoveFXEvent")]
	public void OnMoveFXEvent()
	{
		if(Application.isPlaying)
		{}
	}
}
