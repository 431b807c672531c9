/*
 * Holds an effect's list of tracks together with the shared clock, state and listener, and passes
 * each lifecycle call on to the tracks. Initialize, stop, reset, serialize-in and destroy-assets
 * touch only active tracks, while UpdateTrack, SerializeOut and OnDestroy visit every track. Play
 * resets the projectile index and passes through IDLE into PLAYING. UpdateState then advances the
 * clock each frame; in WAIT_AFTER_PLAYING it messages the listener and destroys the object. Events
 * reach the listener through SendMessage with an FXEventPayload, and no receiver is required.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


#region BASE FX OBJECT

[System.Serializable]
public class FXBase : MonoBehaviour
{
    [System.NonSerialized]
    public System.Action<GameObject> FXPropCreatedCallback;

    [System.NonSerialized]
    public System.Func<string, string> FXECStart;

    [System.NonSerialized]
    public GameObject targetEntity;
    
    [System.NonSerialized]
    public bool isPooled = false;
    
    public GameObject listener;

    [System.NonSerialized]
    public FXState currentState;

    [System.NonSerialized]
    public bool requiredAutoVisiblity;

    [System.NonSerialized]
    public bool useStandardUpdate = true;


    /// <summary>
    /// Backing field of CurrentTime. Subclasses can reach it only through that property.
    /// </summary>
    [System.NonSerialized]
    float currentTime = 0;

    [System.NonSerialized]
    public bool preview = false;

    /// <summary>
    /// Index into a target list that projectile events read. Play sets it to 0, and
    /// AdvanceProjectileIndex moves it on by one.
    /// </summary>
    [System.NonSerialized]
    int projectileIndex = 0;

    public List<FXTrack> fxTrackList = new List<FXTrack>();

    /// <summary>
    /// Stays -1 until a subclass copies its length in. The PLAYING case of UpdateState compares the
    /// clock against it.
    /// </summary>
    [System.NonSerialized]
    public float fxLength = -1;

    /// <summary>
    /// SetTimeScale also pushes this value to the global Time.timeScale, but only at runtime with
    /// Setup.fromMenu set.
    /// </summary>
    [System.NonSerialized]
    public float timeScale = 1;

    public enum FXEventType
    {
        END,
        HIT,
        CUSTOM
    }

    public class FXEventPayload
    {
        FXEventType eventType = FXEventType.END;
        object val = null;

        public FXEventPayload(FXEventType t)
        {
            eventType = t;
            val = null;
        }

        public FXEventPayload(FXEventType t, object o)
        {
            eventType = t;
            val = o;
        }

        public FXEventType EventType
        {
            get
            {
                return eventType;
            }
        }

        public object EventData
        {
            get
            {
                return val;
            }
        }
    }

    public enum FXState { IDLE, PLAYING, WAIT_AFTER_PLAYING };

    public void SetTimeScale(float ts)
    {
        timeScale = ts;

        // Time.timeScale changes the speed of the whole game, not just this effect, so the global
        // value is set only in this case.
        if (Application.isPlaying && Setup.fromMenu)
        {
            Time.timeScale = timeScale;
        }
    }

    public float CurrentTime
    {
        get
        {
            return currentTime;
        }

        set
        {
            currentTime = value;
        }
    }

    public void RegisterListener ( GameObject go )
    {
        listener = go;
    }

    public virtual void SetFXState ( FXState state ) {}


    public void UpdateTrack(float time)
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            fxTrackList[i].UpdateTrack(time);
        }
    }

    public void CleanUp()
    {
        // Stepping i back after RemoveAt re-checks the element that moved into slot i. For
        // example, nulls at positions 1 and 2 are both removed.
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (fxTrackList[i] == null)
            {
                fxTrackList.RemoveAt(i);
                i--;
                continue;
            }

        }
    }

    public void SerializeIn(string id)
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (fxTrackList[i].IsActive)
            {
                fxTrackList[i].SerializeEventsIn(i, id);
            }
        }
    }

    public void SerializeOut()
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            fxTrackList[i].SerializeEventsOut();
        }
    }

    public void OnDestroy()
    {
        // Prefab instances of active tracks are cleared before the track objects themselves are
        // destroyed. FX also removes its manager reference first.
        DestroyAssets();

        for(int i = 0; i < fxTrackList.Count; i++)
        {
            Destroy(fxTrackList[i]);
        }
        listener = null;
    }

    public virtual void InitializeAssets(int group = 0)
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (fxTrackList[i].IsActive)
            {
                fxTrackList[i].Initialize();
            }
        }
    }



    public virtual void DestroyAssets()
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (fxTrackList[i].IsActive)
            {
                fxTrackList[i].ClearPrefab();
            }
        }
    }

    public virtual void Reset()
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (fxTrackList[i].IsActive)
            {
                fxTrackList[i].Reset();
            }
        }
    }

    public virtual bool HasFinished()
    {
        return true;
    }

    public virtual void Stop()
    {

        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (fxTrackList[i].IsActive)
            {
                fxTrackList[i].Stop();
            }
        }
    }

    /// <summary>
    /// With no type, clears the prefab of every track, active or not. With a type, only tracks of
    /// exactly that type are cleared, not subclasses.
    /// </summary>
    public void ClearInstances(System.Type t = null)
    {
        for (int i = 0; i < fxTrackList.Count; i++)
        {
            if (t == null || fxTrackList[i].GetType() == t)
            {
                fxTrackList[i].ClearPrefab();
            }
        }

    }

    public void EnablePreview(bool enable = false)
    {
        preview = enable;
    }

    public virtual void Play()
    {
        // IDLE comes first so that a subclass can reset its clock and length before PLAYING sets
        // up the instances.
        projectileIndex = 0;
        SetFXState(FXState.IDLE);
        SetFXState(FXState.PLAYING);
    }

    public int ProjectileIndex
    {
        get { return projectileIndex; }
    }

    public void AdvanceProjectileIndex()
    {
        projectileIndex++;
    }

    public void EmitEvent(string eventName, object o)
    {
        if (listener != null)
        {
            listener.SendMessage(eventName, new FXEventPayload(FXEventType.CUSTOM, o),SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool IsPreview()
    {
        return preview;
    }

    public List<FXTrack> GetTracksOfType<T>() where T : FXTrack
    {
        List<FXTrack> trackPrefabs = new List<FXTrack>();

        for (int i = 0; i < fxTrackList.Count; i++)
        {
            // Matches the exact type only, so subclasses of T are left out, and results are typed
            // as FXTrack.
            if (fxTrackList[i].GetType() == typeof(T))
            {
                trackPrefabs.Add(fxTrackList[i]);
            }
        }

        return trackPrefabs;
    }

    public virtual void UpdateState(float dt)
    {
        switch (currentState)
        {
            case FXState.IDLE:

                //special case we want to update enviroment lighting
                for (int i = 0; i < fxTrackList.Count; i++)
                {
                    if (fxTrackList[i].GetType() == typeof(FXEnvironmentLightingTrack))
                    {
                        fxTrackList[i].UpdateTrack(currentTime);
                    }
                }

                if (preview)
                {
                    for (int i = 0; i < fxTrackList.Count; i++)
                    {
                        if (fxTrackList[i].GetType() != typeof(FXEnvironmentLightingTrack))
                        {

                            fxTrackList[i].UpdateTrack(currentTime);
                        }
                    }

                    currentTime += dt;
                }

                break;

            case FXState.WAIT_AFTER_PLAYING:

                if (HasFinished())
                {
                    
                    if (listener != null)
                    {
                        listener.SendMessage("OnFXEvent", new FXEventPayload(FXEventType.END), SendMessageOptions.DontRequireReceiver);
                    }

                    // Unlike FX, this destroys the object without regard to looping or pooling.
                    if (Setup.fromMenu)
                    {
                        Destroy(this.gameObject);
                        return;
                    }
                }

                //continue to update 
                for (int i = 0; i < fxTrackList.Count; i++)
                {
                    fxTrackList[i].UpdateTrack(currentTime);
                }

                currentTime += dt;
                break;

            case FXState.PLAYING:

                for (int i = 0; i < fxTrackList.Count; i++)
                {

                    fxTrackList[i].UpdateTrack(currentTime);
                }

                currentTime += dt;

                // Without Setup.fromMenu the effect stays in PLAYING and the clock keeps running
                // past fxLength.
                if (currentTime >= fxLength  && Setup.fromMenu)
                {
                    SetFXState(FXState.WAIT_AFTER_PLAYING);
                }


                break;
        }
    }
}
    #endregion
