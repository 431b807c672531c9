/*
 * Distinguishes the player side from the opponent side.
 */
using UnityEngine;

public class SuperCamCommon
{
	public enum PlayerTypes
	{
		PLAYER,
		OPPONENT
	}
}
