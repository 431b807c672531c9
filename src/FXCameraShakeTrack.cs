/*
 * A track that spawns no prefab and adds no behaviour of its own.
 */
using UnityEngine;
using System;

[Serializable]
[ExecuteInEditMode]
public class FXCameraShakeTrack : FXTrack
{
	public override bool UsesPrefab()
	{
		return false;
	}
	
}
