/*
 * FX used for projectile flights and hits. Entering PLAYING copies projectileLength into fxLength,
 * rewinds to zero and attaches prefab tracks to the target entity. Each UpdateState evaluates the
 * tracks and then advances time, and HasFinished tells the caller when the FX may be torn down.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXProjectile : FXBase
{
	[System.NonSerialized]
	public GameObject userData;
	/// <summary>
	/// A negative value means no minimum duration, so HasFinished skips its time check.
	/// </summary>
	public float projectileLength = -1;

	public void SetTarget(GameObject target,GameObject data = null)
	{
		targetEntity = target;
		userData = data;
	}

	public override bool HasFinished()
	{

		// With fxLength 2 and CurrentTime 1.5 this returns false at once; after 2 seconds the
		// tracks decide.
		if (fxLength >= 0 && CurrentTime < fxLength)
			return false;

		bool isFinished = true;

		for (int i = 0; i < fxTrackList.Count; i++)
		{
			if (!fxTrackList[i].IsActive)
			{
				continue;
			}


			FXAnimationTrack track = fxTrackList[i] as FXAnimationTrack;

			// A playing animation track keeps the FX unfinished but, unlike a live particle
			// system, does not end the loop.
			if (track != null && track.IsPlaying())
			{
				isFinished = false;
			}
			else
			{

				FXParticleTrack particleTrack = fxTrackList[i] as FXParticleTrack;

				if (particleTrack != null && particleTrack.PrefabInstance != null)
				{
					ParticleSystem ps = particleTrack.PrefabInstance.GetComponent<ParticleSystem>();

					if (ps != null)
					{
						bool alive = ps.isPlaying;

						// In edit mode the system's IsAlive is used instead of isPlaying; either
						// way, remaining particles keep the FX unfinished.
						if (!Application.isPlaying) {
							alive = ps.IsAlive();
						}

						if (ps.particleCount != 0 || alive)
						{
							isFinished = false;
							break;
						}
					}
				}
			}

		}

		return isFinished;
	}

	public override void UpdateState(float dt)
	{
		switch (currentState)
		{
			case FXState.IDLE: break;

			// Tracks were stopped on entering this state, so only time advances.
			case FXState.WAIT_AFTER_PLAYING: CurrentTime += dt; break;

			case FXState.PLAYING:
				// evaluate tracks
				for (int i = 0; i < fxTrackList.Count; i++)
				{
					// Tracks are evaluated before time advances, so the first update after PLAYING
					// samples time 0.
					fxTrackList[i].UpdateTrack(CurrentTime);
				}

				CurrentTime += dt;
				break;
		}
	}

	public override void SetFXState(FXState state)
	{
		currentState = state;

		switch (state)
		{
			case FXState.IDLE:
				CurrentTime = 0;
				break;

			case FXState.WAIT_AFTER_PLAYING:
				for (int i = 0; i < fxTrackList.Count; i++)
				{
					fxTrackList[i].Stop();
				}


				break;

			case FXState.PLAYING:

				fxLength = projectileLength;

				CurrentTime = 0;

		

				// setup tracks
				for (int i = 0; i < fxTrackList.Count; i++)
				{
					if (fxTrackList[i].UsesPrefab())
					{

						fxTrackList[i].SetupAsset(targetEntity, false);
						if (fxTrackList[i].PrefabInstance != null)
						{

							FXTransform fxtrans = fxTrackList[i].PrefabInstance.GetComponent<FXTransform>();

							if (fxtrans != null)
							{
								fxtrans.enabled = true;
								// Hands the track's transform settings to the instance's
								// FXTransform and enables it.
								fxtrans.transformInfo = fxTrackList[i].transformInfo;
							}
						}
					}
				}

				break;
		}
	}

}
