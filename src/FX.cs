/*
 * Drives an effect made of a list of tracks through three states: idle, playing, and waiting after
 * play. Each frame it advances a shared clock and passes that time to the tracks. Play in the base
 * class sets IDLE and then PLAYING, and PLAYING binds prefab-backed tracks to the target entity.
 * Once CurrentTime reaches fxLength the effect moves to WAIT_AFTER_PLAYING, where it keeps
 * updating the tracks, wraps the clock when looping, and polls HasFinished, which waits for live
 * particle systems. When that returns true it sends END to the listener. A non-looping effect with
 * Setup.fromMenu set is then returned to the pool or destroyed.
 */
using UnityEngine;
using System;




#region FX OBJECT

[System.Serializable]
public class FX : FXBase
{
    [System.NonSerialized]
    public AnimationClip targetAnim;

    [System.NonSerialized]
    public float previewTime = 0;

    /// <summary>
    /// Authored duration in seconds. It is copied into fxLength on Awake and on every switch to
    /// IDLE, so a runtime change to fxLength lasts only until the next Play.
    /// </summary>
    public float length = -1;
    /// <summary>
    /// When true, the clock wraps in WAIT_AFTER_PLAYING and tracks are not stopped on entering that
    /// state. HasFinished clears it when the target entity is gone.
    /// </summary>
    public bool loop = true;

    public void Awake()
    {
        fxLength = length;
    }

    public override bool HasFinished()
    {
        // Starts true, so an effect with no live particle tracks counts as finished at once. Only
        // an active particle track whose instance still has particles sets it false.
        bool isFinished = true;

        //track all events to make sure that they've all finished
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (!fxTrackList[i].IsActive)
                continue;

            FXParticleTrack track = fxTrackList[i] as FXParticleTrack;

            // A track that uses a prefab but whose instance is already gone has nothing left to
            // wait on.
            if (fxTrackList[i].UsesPrefab() && fxTrackList[i].PrefabInstance == null)
                continue;

            //then we wait for the particles to finish before ending the fx

            if (track != null)
            {
                ParticleSystem currParticle = track.PrefabInstance.GetComponent<ParticleSystem>();

                if (currParticle != null)
                {

                    if (currParticle.particleCount != 0 || currParticle.IsAlive())
                    {

                        isFinished = false;

                        break;
                    }
                }

            }


        }

        //failsafe if controller is null
        if (!isFinished && targetEntity == null)
        {
            // Clearing loop here also lets the WAIT_AFTER_PLAYING branch of UpdateState release or
            // destroy the effect.
            isFinished = true;
            loop = false;
        }


        return isFinished;

    }

    public override void DestroyAssets()
    {
        // Drops this effect from the manager's active set before the base class clears the prefab
        // of each active track.
        FXManager.Instance.ClearActiveFXReference(this);

        base.DestroyAssets();
    }

    public override void Stop()
    {
        // The base Stop stops every active track first. Entering WAIT_AFTER_PLAYING then lets
        // UpdateState poll HasFinished, so the effect ends once its particles die out.
        base.Stop();

        //reset state once controller deregisters all references
        SetFXState(FXState.WAIT_AFTER_PLAYING);
    }

    public override void SetFXState(FXState state)
    {
        // The state is stored before the switch, so a state without a case below still takes
        // effect.
        currentState = state;

        switch (state)
        {
            case FXState.IDLE:

                previewTime = 0;
                CurrentTime = 0;
                fxLength = length;
                break;

            case FXState.WAIT_AFTER_PLAYING:

                //stop particles if looping is disabled
                //we could just use the stop function but explicit code is faster

                if (!loop)
                {
                    //stop particles looping
                    for (int i = 0; i < fxTrackList.Count; i++)
                    {
                        // Unlike the base Stop, this stops every track, whether active or not.
                        fxTrackList[i].Stop();
                    }
                }

                break;

            case FXState.PLAYING:

                CurrentTime = 0;

                for (int i = 0; i < fxTrackList.Count; i++)
                {
                    // Only tracks with a live prefab instance are set up again against
                    // targetEntity. An FXTransform on the instance, if present, is re-enabled and
                    // given the track's transformInfo.
                    if (fxTrackList[i].UsesPrefab() && fxTrackList[i].PrefabInstance != null)
                    {
                        fxTrackList[i].SetupAsset(targetEntity, false);
                        FXTransform tr = fxTrackList[i].PrefabInstance.GetComponent<FXTransform>();

                        if (tr != null)
                        {
                            tr.enabled = true;
                            tr.transformInfo = fxTrackList[i].transformInfo;
                        }
                    }
                }

                break;
        }
    }

    public override void UpdateState(float dt)
    {
        switch (currentState)
        {
            // Environment lighting tracks are updated even when idle and not previewing. The clock
            // advances only in preview.
            case FXState.IDLE:

                //special case we want to update enviroment lighting
                for (int i = 0; i < fxTrackList.Count; i++)
                {
                    if (fxTrackList[i].GetType() == typeof(FXEnvironmentLightingTrack))
                    {
                        fxTrackList[i].UpdateTrack(CurrentTime);
                    }
                }

                if (preview)
                {
                    for (int i = 0; i < fxTrackList.Count; i++)
                    {
                        if (fxTrackList[i].GetType() != typeof(FXEnvironmentLightingTrack))
                        {
                            fxTrackList[i].UpdateTrack(CurrentTime);
                        }
                    }

                    CurrentTime += dt;
                }

                break;

            case FXState.WAIT_AFTER_PLAYING:

                if (HasFinished())
                {
                    if (listener != null)
                    {
                        listener.SendMessage("OnFXEvent", new FXEventPayload(FXEventType.END), SendMessageOptions.DontRequireReceiver);
                    }

                    // While finished, END is sent on every frame this branch runs. Only a
                    // non-looping effect with Setup.fromMenu set leaves here: it goes back to the
                    // pool if pooled and is destroyed otherwise.
                    if (!loop && Setup.fromMenu)
                    {
                        if (isPooled)
                        {
                            FXPoolManager.Instance.Release(this.gameObject);
                        }
                        else
                        {
                            GameObject.Destroy(this.gameObject);
                        }
                        
                        return;
                    }
                }

                //continue to update 
                for (int i = 0; i < fxTrackList.Count; i++)
                {
                    fxTrackList[i].UpdateTrack(CurrentTime);
                }

                CurrentTime += dt;

                // Example: with fxLength 2, a CurrentTime of 2.1 wraps to 0.1. If a dt overshoots
                // by more than one length, the clamp holds the clock at fxLength instead of
                // wrapping twice.
                if (loop && CurrentTime >= fxLength)
                {
                    CurrentTime -= fxLength;
                    CurrentTime = Mathf.Clamp(CurrentTime, 0, fxLength);
                }

                break;

            case FXState.PLAYING:

                for (int i = 0; i < fxTrackList.Count; i++)
                {

                    fxTrackList[i].UpdateTrack(CurrentTime);
                }

                CurrentTime += dt;

                // With the default length of -1 this holds on the first frame, so the effect goes
                // straight to WAIT_AFTER_PLAYING. Unlike the base class, this does not check
                // Setup.fromMenu.
                if (CurrentTime >= fxLength)
                {
                    SetFXState(FXState.WAIT_AFTER_PLAYING);
                }


                break;
        }
    }

    /// <summary>
    /// Divides the stored scale of each track that has a live instance. For example, a factor of 2
    /// turns a scale of 1 into 0.5. The new value reaches an instance when its transformInfo is
    /// next applied, as in the PLAYING setup.
    /// </summary>
    public void SetScale(float scale)
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {

            if (fxTrackList[i].PrefabInstance != null)
            {
                fxTrackList[i].transformInfo.scale /= scale;
            }
        }
    }

}
#endregion
