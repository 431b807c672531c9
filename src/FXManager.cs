/*
 * Lazily created singleton that loads, tracks and updates effect instances and moves, and routes
 * named messages to listener components. RefreshDatabase fills the static fxDB and messageIdDB
 * tables that DoesFXExist and BroadMessageToAllListeners read. The LoadFX calls either instantiate
 * bundle prefabs or, for registered pooled ids, take objects from FXPoolManager; when
 * Setup.fromMenu is set, each result is stored in activeFX under a key made of the effect name and
 * the target's instance id. Update and UpdateTick then advance each tracked effect on one of two
 * clocks and drop entries that are gone, while the Preload calls warm prefab and audio assets
 * without instantiating them.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class FXManager : MonoBehaviour
{   
    /// <summary>
    /// Set by Awake and cleared by OnDestroy, so Instance finds or creates the manager again after
    /// it is destroyed.
    /// </summary>
    private static FXManager _instance = null;

    public List<Move> activeMoves = new List<Move>();
    /// <summary>
    /// Keyed by effect name plus "_" plus the target's instance id, so the same effect can run once
    /// per target.
    /// </summary>
    public Dictionary<string, FX> activeFX = new Dictionary<string, FX>();
    public List<FXMessageListener> activeMessageList = new List<FXMessageListener>();
    /// <summary>
    /// Cached event lists keyed by id; they are handed out only as clones through
    /// CloneCachedEventList.
    /// </summary>
    public Dictionary<string, List<FXEvent>> cachedEventList = new  Dictionary<string, List<FXEvent>>();

    /// <summary>
    /// Maps a prefab file name without extension to its full path in the FX bundle.
    /// </summary>
    public static Dictionary<string, string> fxDB = new Dictionary<string, string>();
    /// <summary>
    /// Maps a message id to the method name that SendMessage calls on listeners.
    /// </summary>
    public static Dictionary<string, string> messageIdDB = new Dictionary<string, string>();
    /// <summary>
    /// Used as a set of pooled effect names; the stored value is always true.
    /// </summary>
    static Hashtable pooledFX = new Hashtable();

    public static bool usePooling = true;

    /// <summary>
    /// Reused scratch list, because activeFX cannot be changed while it is being enumerated.
    /// </summary>
    List<string> idToRemove = new List<string>();

    /// <summary>
    /// When false, all the load methods return null at once, so no effects are created.
    /// </summary>
    bool enableFX = true;
    public bool FXSystemEnabled { get { return enableFX; } }
    public void Enable(bool enable)
    {
        enableFX = enable;
    }

    /// <summary>
    /// A duplicate id is ignored.
    /// </summary>
    public void RegisterPooledFX(string id)
    {
        if (!pooledFX.ContainsKey(id))
            pooledFX[id] = true;
    }

    public void ClearPooledFX()
    {
        pooledFX.Clear();
    }

    /// <summary>
    /// Looks first for a scene object named "FXManager"; if that object has no FXManager component,
    /// GetComponent yields null and so does Instance. AddComponent runs Awake, which sets _instance
    /// as well.
    /// </summary>
    public static FXManager Instance
    {
        get
        {
            if(_instance == null)
            {
                GameObject go = GameObject.Find("FXManager");
                
                if (go == null)
                {
                    go = new GameObject();
                    go.name = "FXManager";
                    _instance = go.AddComponent<FXManager>();
                }
                else
                {
                    _instance = go.GetComponent<FXManager>();
                }
                
            }

            return _instance;
        }     
    }

    /// <summary>
    /// UpdateTick is driven only when started from the menu and a tick manager exists; otherwise
    /// effects with useStandardUpdate false are never advanced.
    /// </summary>
    public void RegisterTickUpdate()
    {
        if (Setup.fromMenu && HailTickManager.Instance != null)
        {
            HailTickManager.Instance.RegisterTickUpdate(UpdateTick);
        }
    }

    /// <summary>
    /// The database must be filled before anything asks DoesFXExist, and the pool manager must
    /// exist before LoadPooledFX calls FXPoolManager.Instance.
    /// </summary>
    void Awake()
    {
        _instance = this;
        RefreshDatabase();

        gameObject.AddComponent<FXPoolManager>();

        RegisterPooledFX("ec_hit_small_default");
        RegisterPooledFX("ec_hit_small_team1");
        RegisterPooledFX("ec_death_small_default");
        RegisterPooledFX("ec_death_large_default");
    }

    /// <summary>
    /// Each event is cloned with Instantiate and pointed at the new parent track p, so the source
    /// list and its events are left untouched.
    /// </summary>
    public List<FXEvent> CloneEventList(List<FXEvent> list,FXTrack p)
    {
        List<FXEvent> newEventList = new List<FXEvent>();
        for(int i=0;i<list.Count;i++)
        {
            FXEvent orig = GameObject.Instantiate(list[i]);
            orig.parentTrack = p;
            newEventList.Add(orig);
        }

        return newEventList;
    }

    /// <summary>
    /// Purges the pool before dropping the cached lists.
    /// </summary>
    public void ClearCachedEvents()
    {
        if (FXPoolManager.Instance != null)
            FXPoolManager.Instance.Purge();
        cachedEventList.Clear();
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when id was never cached.
    /// </summary>
    public List<FXEvent> CloneCachedEventList(string id,FXTrack p)
    {
        return CloneEventList(cachedEventList[id], p);
    }

    /// <summary>
    /// Clears the static tables as well, so a later manager starts from an empty database and pool
    /// list.
    /// </summary>
    public void OnDestroy()
    {
        if (Setup.fromMenu && HailTickManager.Instance != null)
        {
            HailTickManager.Instance.UnregisterTickUpdate(UpdateTick);
        }

        ClearPooledFX();
        ClearCachedEvents();
        fxDB.Clear();
        messageIdDB.Clear();
        _instance = null;
    }

    public void ClearMessageEntity()
    {
        activeMessageList.Clear();
    }

    /// <summary>
    /// Rebuilds the list from scratch using every FXMessageListener currently in the scene.
    /// </summary>
    public void RegisterAllMessageListeners()
    {
        ClearMessageEntity();

        FXMessageListener[] listeners = GameObject.FindObjectsOfType<FXMessageListener>();
        for (int i = 0; i < listeners.Length; i++)
        {
            RegisterMessageListener(listeners[i]);
        }
    }

    /// <summary>
    /// Removes only the first match; RegisterMessageListener never adds a duplicate, so there is at
    /// most one.
    /// </summary>
    public void UnRegisterMessageListener(FXMessageListener msgEntity)
    {
        for(int i=0;i<activeMessageList.Count;i++)
        {
            if(activeMessageList[i] == msgEntity)
            {
                activeMessageList.RemoveAt(i);
                break;
            }
        }
    }

    public void RegisterMessageListener(FXMessageListener msgEntity)
    {
        if(!activeMessageList.Contains(msgEntity))
        {
            activeMessageList.Add(msgEntity);
        }
    }

    /// <summary>
    /// The id is first translated to a method name through messageIdDB, and an unknown id sends
    /// nothing. Destroyed listeners compare equal to null under Unity's equality and are skipped.
    /// DontRequireReceiver means listeners without that method raise no error.
    /// </summary>
    public void BroadMessageToAllListeners(string id,string userData)
    {
        if (messageIdDB.ContainsKey(id))
        {
            string func = messageIdDB[id];
            for (int i = 0; i < activeMessageList.Count; i++)
            {
                if(activeMessageList[i] == null)
                    continue;
                activeMessageList[i].SendMessage(func, userData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Unlike the broadcast, id is used directly as the method name, with no messageIdDB lookup.
    /// </summary>
    public void SendMessageToListener(GameObject go, string id)
    {
        go.SendMessage(id, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Does nothing unless started from the menu. Dictionary.Add throws ArgumentException if two
    /// prefabs in the bundle share a file name. messageIdDB is populated without being cleared, so
    /// matching keys are overwritten and other keys are kept.
    /// </summary>
    public void RefreshDatabase()
    {
        if (Setup.fromMenu)
        {
            fxDB.Clear();
         
            var fxInfo = BELNEZA.AssetManager.Instance.GetAssetNamesFromBundle("FX_bundle",".prefab");
            for(int i=0;i<fxInfo.Count;i++)
            {
                string fileName = Path.GetFileNameWithoutExtension(fxInfo[i]);
                fxDB.Add(fileName, fxInfo[i]);
            }

            TextAsset fxEventDB = Resources.Load("DB/fxEventDB") as TextAsset;
            JsonConvert.PopulateObject(fxEventDB.text, messageIdDB);
        }
    }

    /// <summary>
    /// Instantiates the move prefab, names the clone after id and sets its target before
    /// SerializeIn and InitializeAssets run. Every loaded move is appended to activeMoves.
    /// </summary>
    public Move LoadMove(string id,GameObject g,BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT)
    {
        if (!enableFX)
            return null;

        GameObject go = BELNEZA.AssetManager.Instance.LoadAsset("fx_bundle/Moves/" + id + ".prefab", assetStorage) as GameObject;


        if (go != null)
        {
            GameObject newGO = GameObject.Instantiate(go);
            newGO.name = id;
            Move move = newGO.GetComponent<Move>();
            move.targetEntity = g;
            move.SerializeIn(id);
            move.InitializeAssets();
            activeMoves.Add(move);
            return move;
        }

        return null;
    }

    /// <summary>
    /// Reflects only what RefreshDatabase last loaded, so it is false for every id until then.
    /// </summary>
    public bool DoesFXExist(string id)
    {
        if (fxDB.ContainsKey(id))
            return true;
        return false;
    }

    /// <summary>
    /// Skips the work if the projectile prefab is already loaded; otherwise loads it as TEMPORARY
    /// and walks its tracks. Audio tracks get each not-yet-loaded audio event prefab loaded, and EC
    /// tracks preload their source prefab by name through PreloadFX. Track types are compared
    /// exactly, so subclasses of these track types are not matched.
    /// </summary>
    public void PreloadProjectile(string id, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT)
    {
        string assetId = "fx_bundle/Projectiles/" + id + ".prefab";

        if (BELNEZA.AssetManager.Instance.GetLoadedAsset(assetId) != null)
            return;

        GameObject go = BELNEZA.AssetManager.Instance.LoadAsset(assetId, BELNEZA.AssetManager.AssetStorage.TEMPORARY) as GameObject;

        if (go != null)
        {
            FXProjectile p = go.GetComponent<FXProjectile>();
            p.SerializeIn(id);
            for (int i = 0; i < p.fxTrackList.Count; i++)
            {
                if (p.fxTrackList[i].GetType() == typeof(FXAudioTrack))
                {
                    List<FXPlayAudioEvent> audioEvents = p.fxTrackList[i].GetEventsFromTrack<FXPlayAudioEvent>();
                    for (int j = 0; j < audioEvents.Count; j++)
                    {
                        string audioId = "Audio_Bundle/Events/General/" + audioEvents[j].audioId + ".prefab";

                        if (BELNEZA.AssetManager.Instance.GetLoadedAsset(audioId) != null)
                            continue;
                        BELNEZA.AssetManager.Instance.LoadAsset("Audio_Bundle/Events/General/" + audioEvents[j].audioId + ".prefab", BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                    }
                }

                if (p.fxTrackList[i].GetType() == typeof(FXECTrack))
                {
                    FXECTrack ecTrack = p.fxTrackList[i] as FXECTrack;
                    if (ecTrack.SrcPrefab != null)
                    {
                        PreloadFX(ecTrack.SrcPrefab.name, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                    }
                }

            }
        }

    }

    /// <summary>
    /// If the move prefab is already loaded, returns its Move component as is, without serializing
    /// it again, or null if the stored object is not a GameObject. Otherwise it loads and
    /// serializes the prefab and preloads audio, EC prefabs and both hit and flight projectiles.
    /// The result is the prefab's component, not a scene instance.
    /// </summary>
    public Move PreloadMove(string id, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        string assetId = "fx_bundle/Moves/" + id + ".prefab";
        var assetInfo = BELNEZA.AssetManager.Instance.GetLoadedAsset(assetId);
        if (assetInfo != null)
        {
            GameObject loadedGO = assetInfo.obj as GameObject;
            if (loadedGO == null)
                return null; 
            return loadedGO.GetComponent<Move>();
        }

        GameObject go = BELNEZA.AssetManager.Instance.LoadAsset(assetId, BELNEZA.AssetManager.AssetStorage.TEMPORARY) as GameObject;
        Move move = null;
        if (go != null)
        {
            move = go.GetComponent<Move>();
            move.SerializeIn(id);
            for (int i = 0; i < move.fxTrackList.Count; i++)
            {
                if (move.fxTrackList[i].GetType() == typeof(FXAudioTrack))
                {
                    List<FXPlayAudioEvent> audioEvents = move.fxTrackList[i].GetEventsFromTrack<FXPlayAudioEvent>();
                    for (int j = 0; j < audioEvents.Count; j++)
                    {
                        string audioId = "Audio_Bundle/Events/General/" + audioEvents[j].audioId + ".prefab";

                        if (BELNEZA.AssetManager.Instance.GetLoadedAsset(audioId) != null)
                            continue;

                        BELNEZA.AssetManager.Instance.LoadAsset(audioId, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                    }
                }

                if (move.fxTrackList[i].GetType() == typeof(FXECTrack))
                {
                    FXECTrack ecTrack = move.fxTrackList[i] as FXECTrack;
                    if (ecTrack.srcPrefab != null)
                        FXManager.Instance.PreloadFX(ecTrack.srcPrefab.name, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                }

                if (move.fxTrackList[i].GetType() == typeof(FXProjectileTrack))
                {
                    FXProjectileTrack projectileTrack = move.fxTrackList[i] as FXProjectileTrack;
                    if (projectileTrack.hitProjectile != null)
                        FXManager.Instance.PreloadProjectile(projectileTrack.hitProjectile.name, BELNEZA.AssetManager.AssetStorage.TEMPORARY);

                    if (projectileTrack.flightProjectile != null)
                        FXManager.Instance.PreloadProjectile(projectileTrack.flightProjectile.name, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                }
            }
        }
        return move;
    }

    /// <summary>
    /// Coroutine that starts a load with a callback and yields once per frame until the callback
    /// sets done. The callback serializes the FX prefab and walks its audio tracks.
    /// </summary>
    public IEnumerator PreloadFXAsync(string id, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT)
    {
        string assetId = "fx_bundle/EC/" + id + ".prefab";
        // done starts false, so the wait loop below keeps waiting until the load callback sets
        // it.
        bool done = false;

        BELNEZA.AssetManager.Instance.LoadAsset(assetId, (obj) =>
       {
           GameObject go = obj as GameObject;
           FX fx = go.GetComponent<FX>();
           fx.SerializeIn(id);
           for (int i = 0; i < fx.fxTrackList.Count; i++)
           {
               if (fx.fxTrackList[i].GetType() == typeof(FXAudioTrack))
               {
                   List<FXPlayAudioEvent> audioEvents = fx.fxTrackList[i].GetEventsFromTrack<FXPlayAudioEvent>();
                   for (int j = 0; j < audioEvents.Count; j++)
                   {
                       string audioId = "Audio_Bundle/Events/General/" + audioEvents[j].audioId + ".prefab";

                       if (BELNEZA.AssetManager.Instance.GetLoadedAsset(audioId) != null)
                           continue;
                   }
               }
           }

           done = true;
       },BELNEZA.AssetManager.AssetStorage.TEMPORARY, false);


        while (!done)
        {
            yield return null;
        }

    }

    /// <summary>
    /// Same preload pattern as PreloadProjectile, but it follows only audio tracks.
    /// </summary>
    public void PreloadFX(string id, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT)
    {
        string assetId = "fx_bundle/EC/" + id + ".prefab";
        if (BELNEZA.AssetManager.Instance.GetLoadedAsset(assetId) != null)
            return;

        GameObject go = BELNEZA.AssetManager.Instance.LoadAsset(assetId, BELNEZA.AssetManager.AssetStorage.TEMPORARY) as GameObject;

        if (go != null)
        {
            FX fx = go.GetComponent<FX>();
            fx.SerializeIn(id);
            for (int i = 0; i < fx.fxTrackList.Count; i++)
            {
                if (fx.fxTrackList[i].GetType() == typeof(FXAudioTrack))
                {
                    List<FXPlayAudioEvent> audioEvents = fx.fxTrackList[i].GetEventsFromTrack<FXPlayAudioEvent>();
                    for (int j = 0; j < audioEvents.Count; j++)
                    {
                        string audioId = "Audio_Bundle/Events/General/" + audioEvents[j].audioId + ".prefab";

                        if (BELNEZA.AssetManager.Instance.GetLoadedAsset(audioId) != null)
                            continue;
                        BELNEZA.AssetManager.Instance.LoadAsset(audioId, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                    }
                }
            }
        }
    }

    /// <summary>
    /// For a key that is already active it returns the existing effect, whereas LoadFX returns null
    /// in that case. The object comes from FXPoolManager instead of Instantiate, and isPooled makes
    /// the update loops tick it only while its GameObject is active.
    /// </summary>
    FX LoadPooledFX(string id, GameObject g, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT)
    {
        if (!enableFX)
            return null;

        string activeFXId = id + "_" + g.GetInstanceID();
        if (activeFX.ContainsKey(activeFXId))
        {
            return activeFX[activeFXId];
        }
        GameObject go = null;
        if (go == null)
            go = BELNEZA.AssetManager.Instance.LoadAsset("fx_bundle/EC/" + id + ".prefab", assetStorage) as GameObject;

        if (go != null)
        {
            GameObject newGO = FXPoolManager.Instance.Get(go, g.name);
            FX fx = newGO.GetComponent<FX>();
            fx.isPooled = true;
            fx.SerializeIn(id);
            fx.targetEntity = g;
            fx.InitializeAssets();
            if (Setup.fromMenu)
                activeFX.Add(activeFXId, fx);
            return fx;

        }

        return null;
    }

    /// <summary>
    /// Example: id "spark" on a target with instance id 1234 gives the key "spark_1234". With
    /// useFXCache a live entry under that key blocks a second load and the method returns null;
    /// without it the old entry is only dropped from tracking, not stopped, and a fresh instance
    /// replaces it. Outside the menu flow nothing is tracked, so every call instantiates.
    /// </summary>
    public FX LoadFX(string id, GameObject g, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT,bool useFXCache = true)
    {
        if (!enableFX)
            return null; 

        GameObject go = null;
        string activeFXId = id + "_" + g.GetInstanceID();
        if (Setup.fromMenu)
        {
            if (useFXCache)
            {
                if (activeFX.ContainsKey(activeFXId))
                {
                    return null;
                }
            }
            else if (activeFX.ContainsKey(activeFXId))
                activeFX.Remove(activeFXId);
        }

        if (go == null)
            go = BELNEZA.AssetManager.Instance.LoadAsset("fx_bundle/EC/" + id + ".prefab", assetStorage) as GameObject;

        if (go != null)
        {
            GameObject newGO = GameObject.Instantiate(go);
            newGO.name = id;
            FX fx = newGO.GetComponent<FX>();
            fx.targetEntity = g;
            fx.SerializeIn(id);
            fx.InitializeAssets();
            if (Setup.fromMenu)
                activeFX.Add(activeFXId, fx);
            return fx;
        }

        return null;
    }

    /// <summary>
    /// True only while activeFX still holds the effect for this id and target.
    /// </summary>
    public bool IsActive(string id, GameObject g)
    {
        string activeFXId = id + "_" + g.GetInstanceID();
        if (activeFX.ContainsKey(activeFXId))
            return true;

        return false;
    }
    /// <summary>
    /// In play mode, sources whose name was registered as pooled go through LoadPooledFX. Otherwise
    /// it follows the same cache rules as the string overload, keyed by src.name, and clones src
    /// directly instead of loading it from the bundle.
    /// </summary>
    public FX LoadFX(GameObject src, GameObject g, BELNEZA.AssetManager.AssetStorage assetStorage = BELNEZA.AssetManager.AssetStorage.PERMANENT,bool useFXCache = true)
    {
        if (!enableFX)
            return null;

        if (src != null)
        {
            if (Setup.fromMenu)
            {
                if (Application.isPlaying && pooledFX.Contains(src.name))
                {
                    return LoadPooledFX(src.name, g, assetStorage);
                }
            }

            string activeFXId = src.name + "_" + g.GetInstanceID();
            
            if(Setup.fromMenu)
            {
                if(useFXCache)
                {
                    if (activeFX.ContainsKey(activeFXId))
                    {
                        return null;
                    }
                }else if (activeFX.ContainsKey(activeFXId))
                    activeFX.Remove(activeFXId);
            }

            GameObject newGO = GameObject.Instantiate(src);
            newGO.name = src.name;

            FX fx = newGO.GetComponent<FX>();
            fx.targetEntity = g;
            fx.SerializeIn(src.name);
            fx.InitializeAssets();
            if (Setup.fromMenu)
                activeFX.Add(activeFXId, fx);
            return fx;
        }

        return null;
    }

    /// <summary>
    /// Clears loop before Stop and removes the first matching entry. The break is required, because
    /// changing the dictionary and then continuing the foreach would throw.
    /// </summary>
    public void ClearActiveFXReference(FX fx)
    {
        foreach (string key in activeFX.Keys)
        {
            if (activeFX[key] != null && activeFX[key] == fx)
            {
                activeFX[key].loop = false;
                activeFX[key].Stop();
                activeFX.Remove(key);
                break;
            }
        }
    }

    /// <summary>
    /// Advances only effects with useStandardUpdate, using the frame's deltaTime. Destroyed effects
    /// and pooled ones whose object is inactive are collected and removed after the loop.
    /// </summary>
    void Update()
    {
        if (Setup.fromMenu)
        {
            idToRemove.Clear();

            foreach (var kvp in activeFX)
            {
                FX fx = kvp.Value;
                if (fx.useStandardUpdate)
                {
                    if (fx != null)
                    {
                        //only update FX fully if it isn't pooled or if it is and pool item is active
                        if (!fx.isPooled || (fx.isPooled && fx.gameObject.activeSelf))
                        {
                            fx.UpdateState(Time.deltaTime);
                            continue;
                        }
                    }
                    idToRemove.Add(kvp.Key);
                }
            }

            for (int i = 0; i < idToRemove.Count; i++)
            {
                activeFX.Remove(idToRemove[i]);
            }
        }
    }

    /// <summary>
    /// The counterpart of Update: it advances only effects with useStandardUpdate false, using the
    /// tick's dt, so each effect runs on exactly one clock. Stale entries are removed the same way.
    /// </summary>
    public void UpdateTick(float dt)
    {
        if (Setup.fromMenu)
        {
            idToRemove.Clear();
          
            foreach (var kvp in activeFX)
            {
                FX fx = kvp.Value;
                if (!fx.useStandardUpdate)
                {
                    if (fx != null)
                    {
                        //only update FX fully if it isn't pooled or if it is and pool item is active
                        if (!fx.isPooled || (fx.isPooled && fx.gameObject.activeSelf))
                        {
                            fx.UpdateState(dt);
                            continue;
                        }
                    }
                    idToRemove.Add(kvp.Key);
                }
            }

            for (int i = 0; i < idToRemove.Count; i++)
            {
                activeFX.Remove(idToRemove[i]);
            }
        }
    }

}
