/*
 * A track with no prefab whose ClearPrefab can stop the sound it tracks.
 */
using UnityEngine;
using System;

[Serializable]
public class FXAudioTrack : FXTrack
{
	public bool StopAudioOnDestroy;

	public int currentAudioId = -1;

	public override bool UsesPrefab()
	{
		return false;
	}

	public override void ClearPrefab()
	{
		base.ClearPrefab();

		// -1 means no sound is tracked, so resetting it stops a second ClearPrefab from stopping
		// anything again.
		if( StopAudioOnDestroy && currentAudioId != -1 )
		{
			AudioManager.Instance.StopFromId( currentAudioId );
			currentAudioId = -1;
		}
	}

}
