using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BELNEZA;

public class AudioManager : MonoBehaviour {

    /// <summary>
    /// The order is the index into userVolume's six entries and into the mix's category array, so
    /// it must match both.
    /// </summary>
    public enum AudioType{
        UI,
        AMBIENCE,
        MUSIC,
        SFX,
        AMBIENCEFX,
        SFX_IMPORTANT,
    }

	[Header("Debugging")]
    static AudioManager _instance = null;               // The AudioManager instance
    AudioCategory[] audioCategories;                    // Set of audiocategories    
    List<string> musicAvailable = new List<string>();   // Available game music

    [Header("Instances")]
    GameObject musicInstance;                           // GameObject that plays music
    GameObject ambientInstance;                         // GameObject that plays ambience
    GameObject mixInstance;                             // Our Audio_Mix prefab
    AudioEmitter uiEmitter;                             // GameObject for playing ui audio
    public GameObject instanceRoot;                     // Parent of all spawned audio instances

    Dictionary<int, AudioEmitter> activeEmitters = new Dictionary<int, AudioEmitter>();    // A dictionary for all of the active emitters in scene.
    public GameObject battleListener;                                                      // GameObject for setting audio FX based on listening position.


    // Category Volume
    float[] userVolume = {1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
    
    Dictionary<string, float> lastPlayedAudio = new Dictionary<string, float>();
    
    string currentMusicId   = string.Empty;
    string playingMusicId = null;
    string currentAmbienceId = string.Empty;
    bool lockMusicState = false;
    float _lastMusicVolume = 0f, _lastAmbienceVolume = 0f;

    /// <summary>
    /// Gets the AudioManager instance.
    /// </summary>
    public static AudioManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Gets the already loaded prefab in-context (for playing w/ PlayFromAudioBank)
    /// </summary>
    /// <value>The audio banks.</value>
    public Dictionary<string, AudioEvent> AudioBanks
    {
        get { return registeredAudioBanks; }
    }

    /// <summary>
    /// Datastore to build the Audio pipeline on.
    /// </summary>
    public Dictionary<string, AudioEvent> cachedSpawnAudio = new Dictionary<string, AudioEvent>();
    /// <summary>
    /// Datastore to build the Audio pipeline on.
    /// </summary>
    public Dictionary<string, AudioEvent> cachedDeathAudio = new Dictionary<string, AudioEvent>();
    /// <summary>
    /// Datastore to build the Audio pipeline on.
    /// </summary>
    public Dictionary<string, AudioEvent> cachedMovementAudio = new Dictionary<string, AudioEvent>(); 
    
    // Register all AudioBanks that are currently loaded into context.
    Dictionary<string, AudioEvent> registeredAudioBanks = new Dictionary<string, AudioEvent>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Sets up the instance root and initializes the audio system.
    /// </summary>
	void Awake () 
    {
        // Bank keys compare case-insensitively through the dictionary's comparer.
        registeredAudioBanks.Clear();

        // Reusing an existing root by name avoids a second persistent root when this component
        // wakes again.
        instanceRoot = GameObject.Find("AudioInstances");
        if (instanceRoot == null)
        {
            instanceRoot = new GameObject();
            instanceRoot.name = "AudioInstances";
        }
        
        DontDestroyOnLoad(instanceRoot);
        // The most recently woken manager becomes the instance.
        _instance = this;

        Initialize();
	}

    /// <summary>
    /// Called by the Stop audio button on the mute screen.
    /// </summary>
    /// <param name="loopOnly">If set to <c>true</c> loop only.</param>
    public void StopAllActiveEmitters(bool loopOnly = true)
    {
        // Only looping emitters are stopped; the emitters stay registered until Update sees they
        // are no longer playing.
        foreach (var emitter in activeEmitters)
        {
            var tempemitter = emitter.Value;
            if (tempemitter != null && loopOnly == true)
            {
                if (tempemitter.m_AudioEvent.m_Loop)
                {
                    tempemitter.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Call once per frame.
    /// </summary>
    void Update()
    {
        // Scan all AudioEmitters and remove gameobject if not playing anymore
        foreach (var emitter in activeEmitters)
        {
            var tempemitter = emitter.Value;
            // Only one finished emitter is released per frame, because removing an entry while
            // enumerating the dictionary would throw.
            if (tempemitter != null && tempemitter.GetIsPlaying() == false)
            {
                // Pooled emitters go back to the pool rather than being destroyed, so their
                // objects can be reused.
                if (tempemitter.usePooling)
                {
                    if (FXPoolManager.Instance)
                    {
                        FXPoolManager.Instance.Release(tempemitter.gameObject);
                    }
                }
                else
                {
                    Destroy(tempemitter.gameObject);
                }
                activeEmitters.Remove(emitter.Key);
                break;
            }
        }

        // update ducking + clipping list
        for (int i = 0; audioCategories != null && i < audioCategories.Length; i++)
        {
            audioCategories[i].ProcessDuckList();
        }
    }

    /// <summary>
    /// Call it all at once to avoid instantiate/destroy clip length/delay from within the playsfx methods.
    /// </summary>
    /// <param name="spawnId">The SpawnID (avoid e.g. _Skin_TeamColor1 = default)</param>
    public void RegisterSpawnAudio(string spawnId)
    {
        // Cache keys drop the "pf_chr_" prefix, so PlaySpawnAudio and its siblings must be given
        // the stripped id.
        spawnId = spawnId.Replace("pf_chr_", string.Empty);

        if(!cachedSpawnAudio.ContainsKey(spawnId))
        {
            var obj = AssetManager.Instance.LoadAsset("audio_bundle/Events/General/Characters/AudioEvent_" + spawnId + "_spawn.prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
            if(obj != null)
            {
                var tempEvent = obj.GetComponent<AudioEvent>();
                // Spawn sounds are routed to the SFX_IMPORTANT category, which requires Initialize
                // to have filled audioCategories.
                tempEvent.m_AudioCategory = this.audioCategories[(int)AudioType.SFX_IMPORTANT];
                cachedSpawnAudio[spawnId] = obj.GetComponent<AudioEvent>();
            }
        }
    }

    /// <summary>
    /// Call it all at once to avoid instantiate/destroy clip length/delay from within the playsfx methods.
    /// </summary>
    /// <param name="spawnId">The SpawnID (avoid e.g. _Skin_TeamColor1 = default)</param>
    public void RegisterDeathAudio(string spawnId)
    {
        spawnId = spawnId.Replace("pf_chr_", string.Empty);
        if(!cachedDeathAudio.ContainsKey(spawnId))
        {
            var obj = AssetManager.Instance.LoadAsset("audio_bundle/Events/General/Characters/AudioEvent_" + spawnId + "_death.prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
            if(obj != null)
            {
                cachedDeathAudio[spawnId] = obj.GetComponent<AudioEvent>();
            }
        }
    }

    /// <summary>
    /// Reset our cached AudioEvents when the battle ends.
    /// </summary>
    public void ResetCache()
    {
        // Only the lookup tables are emptied; loaded assets are left to the AssetManager's
        // temporary storage.
        cachedSpawnAudio.Clear();
        cachedDeathAudio.Clear();
        cachedMovementAudio.Clear();
    }

    /// <summary>
    /// Call it all at once to avoid instantiate/destroy clip length/delay from within the playsfx methods.
    /// </summary>
    /// <param name="spawnId">The SpawnID (avoid e.g. _Skin_TeamColor1 = default)</param>
    public void RegisterMovementAudio(string spawnId)
    {
        spawnId = spawnId.Replace("pf_chr_", string.Empty);

        if (!cachedMovementAudio.ContainsKey(spawnId))
        {
            var obj = AssetManager.Instance.LoadAsset("audio_bundle/Events/General/Characters/AudioEvent_" + spawnId + "_movement.prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
            if(obj != null)
            {
                cachedMovementAudio[spawnId] = obj.GetComponent<AudioEvent>();
            }
        }
    }

    public void PlaySpawnAudio(string spawnId)
    {
        // The id is looked up exactly as given, without the prefix stripping done at registration.
        if(cachedSpawnAudio.ContainsKey(spawnId))
        {
            if(cachedSpawnAudio[spawnId] != null)
            {
                PlayUI(cachedSpawnAudio[spawnId], true, null, true);
            }
        }
    }

    public void PlayDeathAudio(string spawnId)
    {
        if(cachedDeathAudio.ContainsKey(spawnId))
        {
            if(cachedDeathAudio[spawnId] != null)
            {
                PlayUI(cachedDeathAudio[spawnId], true, null, true);
            }
        }
    }

    public void PlayMovementAudio(string spawnId)
    {
        if(cachedMovementAudio.ContainsKey(spawnId))
        {
            if(cachedMovementAudio[spawnId] != null)
            {
                PlayUI(cachedMovementAudio[spawnId], true, null, true);
            }
        }
    }

    /// <summary>
    /// Returns the currently loaded level's music volume as float from the LevelInfoList
    /// </summary>
    /// <returns>The level music volume.</returns>
    public float GetLevelMusicVolume()
    {
        string tempLevelName = SceneManager.GetActiveScene().name;
        // The dictionary indexer throws KeyNotFoundException when the active scene has no entry in
        // LevelInfoList.
        return LevelInfoList.Instance.levelInfoList[tempLevelName].musicVolume;
    }
    
    /// <summary>
    /// Plays the current level's music, as defined by the LevelInfoList
    /// </summary>
    public void PlayCurrentLevelMusic()
    {
        string tempLevelName = SceneManager.GetActiveScene().name;
        float tempVolume = GetLevelMusicVolume();
        
        Instance.PlayMusic(LevelInfoList.Instance.levelInfoList[tempLevelName].defaultMusic, tempVolume);
    }

    /// <summary>
    /// Enables the lock music state.
    /// </summary>
    /// <param name="lockMusic">If set to <c>true</c> lock music.</param>
    public void EnableLockMusic(bool lockMusic)
    {
        // While locked, PlayMusic and StopMusic do nothing, so the current track survives scene
        // changes.
        lockMusicState = lockMusic;
    }

    /// <summary>
    /// Checks to see if the AudioEmitter with instanceID is still playing ( less then 0 signifies new play )
    /// </summary>
    /// <returns><c>true</c>, if audio emitter playing was ised, <c>false</c> otherwise.</returns>
    /// <param name="id">Identifier.</param>
    public bool IsAudioEmitterPlaying(int id)
    {
        // Finished emitters are removed only in Update, so this can stay true for a frame after
        // playback ends.
        return activeEmitters.ContainsKey(id);
    }

    /// <summary>
    /// Stops an emitter by name
    /// </summary>
    /// <param name="s">Name.</param>
    public void StopFromName(string s)
    {
        foreach( int key in activeEmitters.Keys )
        {
            if (activeEmitters[key] != null)
            {
                AudioEmitter tempEmit = activeEmitters[key];
                if (tempEmit.name.Equals(s))
                {
                    activeEmitters[key].Stop();
                    // Only the first emitter whose object name matches is stopped.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stops an emitter if it is currently being played this is called from Play Executor if the emitter exists.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void StopFromId(int id)
    {
        if( activeEmitters.ContainsKey( id ))
        {
            activeEmitters[ id ].Stop();
        }
    }

    /// <summary>
    /// Gets the volume: DO NOT USE for obtaining the value from the GameSettings! always use this method!
    /// </summary> 
    /// <returns>The volume.</returns>
    /// <param name="at">At.</param>
    public float GetVolume(AudioType at)
    {
        return userVolume[(int)at];
    }
    
    /// <summary>
    /// /// Sets the volume DO NOT CALL WHEN BATTLE IS OVER - use this method to adjust the mastering of each volume.
    /// </summary>
    /// <param name="at">At.</param>
    /// <param name="vol">Vol.</param>
    public void SetVolume(AudioType at, float vol )
    {
        // This also applies the volume immediately, which unmutes the category if it was muted.
        userVolume[(int)at] = vol;
        audioCategories[(int)at].SetVolumeScalar( userVolume[(int)at] );
    }

    /// <summary>
    /// Sets the duck multiplier.
    /// </summary>
    /// <param name="at">At.</param>
    /// <param name="vol">Vol.</param>
    /// <param name="t">T.</param>
    public void SetDuckMultiplier(AudioType at, float vol, float t)
    {
        audioCategories[(int)at].SetDuckMultiplier(vol, t);
    }

    /// <summary>
    /// Toggles the mute of our categories, this can be done across all categories or one at a time.
    /// </summary>
    /// <param name="mute">If set to <c>true</c> mute.</param>
    public void ToggleMute( bool mute )
    {
        for( int i = 0;i < audioCategories.Length; ++i)
        {
            if( mute )
            {
                audioCategories[i].SetVolumeScalar(0);
            } 
            else
            {
                // Unmuting restores the stored user volume, so muting never loses the user's
                // setting.
                audioCategories[i].SetVolumeScalar(userVolume[i]);
            }
        }
    }

    /// <summary>
    /// Taggles the mute for a specific category
    /// </summary>
    /// <param name="mute">If set to <c>true</c> mute.</param>
    /// <param name="cat">Cat.</param>
    public void ToggleMute( bool mute, AudioType cat )
    {
        if( mute ) 
        {
            audioCategories[(int)cat].SetVolumeScalar(0);
        }
        else
        {
            audioCategories[(int)cat].SetVolumeScalar(userVolume[(int)cat]);
        }
    }

    void Initialize () 
    {
        // Outside the menu flow nothing is created, and audioCategories and the music and ambience
        // players stay null.
        if (!Setup.fromMenu)
        {
            return;
        }

        GameObject mix = (GameObject)AssetManager.Instance.LoadAsset("audio_bundle/audio_mix.prefab", AssetManager.AssetStorage.PERMANENT);
        if (mix != null)
        {
            mixInstance = Instantiate(mix);
            mixInstance.name = "Audio_Mix";
            DontDestroyOnLoad(mixInstance);
            
            AudioMix tempAudioMix = mixInstance.GetComponent<AudioMix>();
            if (tempAudioMix != null)
            {
                // The category array comes from the mix prefab and is indexed by AudioType.
                audioCategories = tempAudioMix.AudioCategories;
            }
        }
        
        GameObject ambience = (GameObject)AssetManager.Instance.LoadAsset("audio_bundle/audio_ambientplayer.prefab", AssetManager.AssetStorage.PERMANENT);
        if (ambience != null)
        {
            ambientInstance = Instantiate(ambience);
            ambientInstance.name = "Audio_AmbientPlayer";
            DontDestroyOnLoad(ambientInstance);
        }

        GameObject music = (GameObject)AssetManager.Instance.LoadAsset("audio_bundle/audio_musicplayer.prefab", AssetManager.AssetStorage.PERMANENT);
        if (music != null)
        {
            musicInstance = Instantiate(music);
            musicInstance.name = "Audio_MusicPlayer";
            DontDestroyOnLoad(musicInstance);
        }

        GameObject go = new GameObject();
        go.name = "UI_AudioEmitter";
        uiEmitter = go.AddComponent<AudioEmitter>();
        // The shared UI emitter persists across scenes.
        uiEmitter.m_PlayMode = AudioEmitter.PlayMode.Breadcrumb;
        DontDestroyOnLoad(go);
	}

    /// <summary>
    /// Plays an AudioEmitter
    /// </summary>
    /// <param name="ae">Ae.</param>
    public void PlayEmitter(AudioEmitter ae)
    {
        if( ae != null )
        {
            ae.Play();
        }
    }

    /// <summary>
    /// Stops the current music unless the music state is locked.
    /// </summary>
    public void StopMusic()
    {
        if (lockMusicState)
        {
            return;
        }

        if (musicInstance != null)
        {
            // Stopping goes through a message to the jukebox rather than a direct call.
            Messenger.Broadcast(musicInstance, "StopCurrentJukeboxAudio");
            playingMusicId = null;
        }
    }

    public void ForceStopMusic()
    {
        // StopMusic respects the lock, but the name is cleared either way.
        StopMusic();

        if (musicInstance != null && musicInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent != null)
        {
            // reset our name 
            musicInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent.name = string.Empty;
        }
    }

    /// <summary>
    /// Stops the current ambience.
    /// </summary>
    public void StopAmbience()
    {
        if (ambientInstance != null)
        {
            Messenger.Broadcast(ambientInstance, "StopCurrentJukeboxAudio");
        }
    }

    public void ForceStopAmbience()
    {
        StopAmbience();
        
        if (ambientInstance != null && ambientInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent != null)
        {
            // reset our name 
            ambientInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent.name = string.Empty;
        }
    }

    public static int PlayIdFromAudioBank(string id)
    {
        if (_instance != null)
        {
            return _instance.PlayFromAudioBank(id);
        }
        // -1 means no manager exists, matching the value returned when nothing was played.
        return -1;
    }

    /// <summary>
    /// Works just like we play standard UI sounds around the game, but instead allows the audio to be loaded/unloaded into the game context.
    /// </summary>
    /// <returns>The instance ID.</returns>
    /// <param name="id">Identifier.</param>
    public int PlayFromAudioBank(string id)
    {
        if (registeredAudioBanks.ContainsKey(id))
        {
            if(registeredAudioBanks[id] == null)
            {
                // A registered key may map to a null event, in which case nothing plays.
                return -1;
            }

          return  PlayUI( registeredAudioBanks[id] );
        }
        return -1;
    }

    public void ClearAudioLastPlayedTime()
    {
        lastPlayedAudio.Clear();
    }

    /// <summary>
    /// Should be used by all UI Sounds.
    /// The method returns the instance id of the executor so we can manually stop it if neccessary.
    /// This method utilizes our Category Clipping to avoid excess layering of sounds that could push us into clipping.
    /// </summary>
    /// <returns>The ui.</returns>
    /// <param name="ev">Ev.</param>
    public int PlayUI( AudioEvent ev, bool checkTime = false, GameObject panObject = null, bool usePoolingIfAvailable = false)
    {
        int id = -1;
        if(ev != null)
        {
            AudioEmitter tempAE;

            // On the pooled path the repeat-time check is skipped; overlap is limited by the pool
            // count instead.
            if (FXManager.usePooling && usePoolingIfAvailable)
            {
                bool usePool = false;

                int maximum = ev.m_PoolLimit;
                int count = FXPoolManager.Instance.GetActiveCount(ev.name);
                // A limit of -1 means at most 4 active copies; otherwise the count must stay below
                // the limit, so with a limit of 2 and 2 playing the call returns -1.
                if ((maximum == -1 && count < 4) || count < maximum)
                {
                    usePool = true;
                }

                if (usePool == true)
                {
                    tempAE = FXPoolManager.Instance.Get<AudioEmitter>(ev.name);
                    tempAE.usePooling = true;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (checkTime == true)
                {
                    // The first play of a name only records the time.
                    if (!lastPlayedAudio.ContainsKey(ev.name))
                    {
                        lastPlayedAudio.Add(ev.name, Time.realtimeSinceStartup);
                    }
                    else
                    {
                        float curTime = Time.realtimeSinceStartup - lastPlayedAudio[ev.name];
                        // The time is stored even when the play is rejected. Calls at 0.0 s, 0.15
                        // s and 0.3 s are therefore 0.15 s apart each time, and the last two are
                        // both refused.
                        lastPlayedAudio[ev.name] = Time.realtimeSinceStartup;
                        
                        if (curTime < 0.2f)
                        {
                            return -1;
                        }
                    }
                }


                // create a gameobject only(!) if the audio were actually meant to be played.
                GameObject go = new GameObject();
                go.name = ev.name;
                go.transform.parent = instanceRoot.transform;
                tempAE = go.AddComponent<AudioEmitter>();
            }

            if (panObject)
            {
                tempAE.usePan = true;
                tempAE.panObject = panObject;
            }

            tempAE.Play( ev );
            id = tempAE.GetInstanceID();
            // The returned id is the emitter's instance ID, which StopFromId and
            // IsAudioEmitterPlaying look up.
            activeEmitters.Add(id , tempAE );
        }

        return id;
    }

    public void LoadAudioBank(string id)
    {
        // Bank entries are keyed as the lowercased bank id, an underscore, then the lowercased
        // entry id.
        string lowerID = id.ToLower();

        var bankPath = "audio_bundle/audiobanks/audiobank_" + id + ".prefab";
        var obj = AssetManager.Instance.LoadAsset(bankPath, AssetManager.AssetStorage.PERMANENT) as GameObject;
        if(obj == null)
        {
            return;
        }

        var tempComp = obj.GetComponent<AudioBank>();
        if(tempComp != null)
        {
            int i;
            for(i = 0; i < tempComp.audiobankList.Count; i++)
            {
                var tempKey = lowerID + "_" + tempComp.audiobankList[i].id.ToLower();
                // An existing key keeps its first event, so loading a bank twice adds nothing.
                if(!registeredAudioBanks.ContainsKey(tempKey))
                    registeredAudioBanks.Add(tempKey, tempComp.audiobankList[i].audioEvent);
            }
        }
    }
    
    public void UnloadAudioBank(string id)
    {
        string lowerID = id.ToLower();
        
        List<string> idsToRemove = new List<string>();
        foreach(string s in registeredAudioBanks.Keys)
        {
            // Any key starting with the bank id followed by an underscore is removed.
            if(s.StartsWith(lowerID + "_", StringComparison.Ordinal))
            {
                idsToRemove.Add(s);
            }
        }
        
        for(int j = 0; j < idsToRemove.Count; j++)
            registeredAudioBanks.Remove(idsToRemove[j]);
        
		AssetManager.Instance.UnloadAsset("audio_bundle/audiobanks/audiobank_" + lowerID + ".prefab");
    }

    /// <summary>
    /// Plays the last Music AudioEvent or AudioClip that was loaded into Music AudioJukebox
    /// </summary>
    public void ResumeLastMusicAudio()
    {
        // This does nothing until a music id has been recorded.
        if (string.IsNullOrEmpty(currentMusicId) == false)
        {
            PlayMusic(currentMusicId, 0f);
        }
    }

    /// <summary>
    /// Plays the last Music AudioEvent or AudioClip that was loaded into Music AudioJukebox with volume
    /// </summary>
    public void ForceResumeLastMusicAudio()
    {
        // Unlike ResumeLastMusicAudio, this plays even with an empty id and reapplies the last
        // stored volume.
        PlayMusic(currentMusicId, _lastMusicVolume);
    }
    
    /// <summary>
    /// Plays the last Music AudioEvent or AudioClip that was loaded into Ambience AudioJukebox
    /// </summary>
    public void ForceResumeLastAmbienceAudio()
    {
        PlayAmbience(currentAmbienceId, _lastAmbienceVolume);
    }

    public AudioEvent GetMusicAudioEvent()
    {
        return musicInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent;
    }
    
    /// <summary>
    /// Loads the AudioEvent found on our music bundle and then sets to our AudioEvent (Music type) & AudioClip
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void PlayMusic( string id, float volumeoverride = 0f)
    {
        if (lockMusicState)
        {
            return;
        }

        var currentMusicEvent = musicInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent;
        if (currentMusicEvent != null)
        {
            // Asking for the track already held by the jukebox is a no-op, judged by the id of
            // the track last handed to it.
            if (id == playingMusicId)
            {
                return;
            }
        }

        // Any id containing "None" stops the music instead of loading a track.
        if (id.Contains("None"))
        {
            Messenger.Broadcast(musicInstance, "StopCurrentJukeboxAudio");
            playingMusicId = null;
            return;
        }
        
        bool isDone = false;

        AssetManager.Instance.LoadStreamingAsset("AudioStream_Bundle/Music/" + id, delegate(UnityEngine.Object obj)
        {
            // The id is recorded even when the load returns nothing, so a resume retries the same
            // id.
            currentMusicId = id;

            if (obj != null)
            {
                AudioEvent music = ((GameObject)obj).GetComponent<AudioEvent>();
                if (music != null)
                {
                    var musicApi = AssetManager.Instance.LoadAsset("Audio_Bundle/Helper/AudioEvent_Music.prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
                    // A single "GameMusic" helper object is reused across calls and created only
                    // if none is found.
                    var AudioApi = GameObject.Find("GameMusic");
                    if(AudioApi == null)
                    {
                        AudioApi = Instantiate(musicApi);
                        AudioApi.name = "GameMusic";
                    }
                    
                    AudioEvent newMusic = AudioApi.GetComponent<AudioEvent>();
                    if(volumeoverride <= 0f)
                    {
                        newMusic.m_VolumeDB = volumeoverride;
                    }
                    else
                    {
                        newMusic.m_VolumeDB = music.m_VolumeDB;
                    }
                    newMusic.RefreshAudioVolume();
                    
                    newMusic.destroyClipsOnDelete = true;
                    // The helper prefab must already hold at least one clip slot, which the
                    // streamed clip replaces.
                    newMusic.m_AudioClips[0] = music.m_AudioClips[0];
                    
                    _lastMusicVolume = newMusic.m_VolumeDB;
                    playingMusicId = id;

                    if(newMusic != null)
                        Messenger<AudioEvent>.Broadcast(musicInstance, "SetAudioJukeboxAudioEvent", ref newMusic);
                    
                }
            }
            isDone = true;
        });

        return;
    }

    public void SetupRandomAmbience(string id, float frequency )
    {
        if (id.Contains("None"))
        {
            return;
        }

        var randAE = AssetManager.Instance.LoadAsset("audio_bundle/Events/General/" + id, AssetManager.AssetStorage.TEMPORARY) as GameObject;
        if(randAE)
        {
            GameObject ambientGO = GameObject.Find("AudioAmbience_RandomEmitter");
            
            // Only one random ambience emitter exists; while it is present, later calls change
            // neither its event nor its frequency.
            if (ambientGO == null)
            {
                GameObject go = new GameObject();
                go.name = "AudioAmbience_RandomEmitter";
                AudioEmitter ae = go.AddComponent<AudioEmitter>();
                AudioRandomizer ar = go.AddComponent<AudioRandomizer>();
                ar.Setup(randAE, frequency);
                ar.StartTimer();		    
            }
        }
    }


    /// <summary>
    /// Loads the AudioEvent found on our ambience bundle and then sets to our AudioEvent (ambience type) & AudioClip to our AudioJukebox
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void PlayAmbience( string id, float volumeoverride = 0f)
    {
        // Ambience ignores the music lock.
        var tempEvent = ambientInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent;
        if (tempEvent != null)
        {
            string tempName = ambientInstance.GetComponent<AudioJukebox>().m_CurrentAudioEvent.name;
            if (tempName == "AudioStream_Bundle/Ambience/" + id)
            {
                return;
            }
        }

        bool isDone = false;

        // The same-track check runs before the "None" check, so a current ambience whose name
        // is the id's stream path stays playing.
        if (id.Contains("None"))
        {
            Messenger.Broadcast(ambientInstance, "StopCurrentJukeboxAudio");
            return;
        }

        AssetManager.Instance.LoadStreamingAsset("AudioStream_Bundle/Ambience/" + id,
            delegate(UnityEngine.Object obj)
        {
            currentAmbienceId = id;

            if (obj != null)
            {
                var ambApi = AssetManager.Instance.LoadAsset("Audio_Bundle/Helper/AudioEvent_Ambience.prefab", AssetManager.AssetStorage.PERMANENT) as GameObject;
                // Each successful load instantiates a new persistent helper object.
                var AudioApi = Instantiate(ambApi);
                DontDestroyOnLoad(AudioApi);
                
                // The helper is named after its stream path so that later calls can match the id
                // against the current event name.
                AudioApi.name = "AudioStream_Bundle/Ambience/" + id;
                
                AudioEvent newAmbience = AudioApi.GetComponent<AudioEvent>();
                newAmbience.m_VolumeDB = volumeoverride;
                newAmbience.RefreshAudioVolume();
                
                newAmbience.destroyClipsOnDelete = true;
                // The streamed asset is used directly as a clip, unlike music, where the clip is
                // taken from a loaded AudioEvent.
                newAmbience.m_AudioClips[0] = obj as AudioClip;

                _lastAmbienceVolume = newAmbience.m_VolumeDB;
                
                if(newAmbience != null)
                    Messenger<AudioEvent>.Broadcast(ambientInstance, "SetAudioJukeboxAudioEvent", ref newAmbience);
                
            }
            isDone = true;
        });

        return;
    }
}
