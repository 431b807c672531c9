/*
 * Loads Unity asset bundles, the objects inside them and the scenes they contain, and caches both
 * bundles and objects in dictionaries keyed by lower-case names. Asset ids are slash paths in
 * which a segment containing "_bundle" names the bundle; ids without such a segment are read from
 * Resources. Asset loads first await LoadBundleAsync, which reads from the platform path given by
 * GetBundlePath, then record the object as permanent or temporary. PurgeAssets drops the temporary
 * ones before LoadScene loads a level. Scene loads unload their bundle once the level is in, and
 * may then add an "_additive" variant of the level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BELNEZA {
public class AssetManager : MonoBehaviour
{
    public enum AssetStorage
    {
        /// <summary>
        /// PERMANENT entries survive PurgeAssets and TEMPORARY ones are removed by it; CUSTOM
        /// objects are returned to the caller but never recorded in loadedAssetList.
        /// </summary>
        PERMANENT, TEMPORARY, CUSTOM
    };
    /// <summary>
    /// When false, LoadBundleAsync reports success without loading anything, UnloadBundle and
    /// LoadAllAssetsFromBundle do nothing, and GetAssetNamesFromBundle returns an empty list.
    /// </summary>
    public static bool useBundles = true;
    
    /// <summary>
    /// Set in Awake, so Instance is null until an AssetManager has woken, and the most recently
    /// woken one replaces any earlier one.
    /// </summary>
    private static AssetManager _instance;
    private DownloadResource _downloadResourceManager;
    
    /// <summary>
    /// Keyed by the lower-case name LoadBundleAsync stores; entries are added there and removed by
    /// UnloadBundle.
    /// </summary>
    private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();    // keeps track of loaded assetbundles
    /// <summary>
    /// Keyed by lower-case asset id, or by object name for LoadAllAssetsFromBundle; each entry's
    /// temporary flag decides whether PurgeAssets drops it.
    /// </summary>
    private Dictionary<string, AssetInfo> loadedAssetList = new Dictionary<string, AssetInfo>();    // keep track of loaded assets
    /// <summary>
    /// Bundle names that DownloadPreloadAssetBundles fetches in list order.
    /// </summary>
    private List<string> preloadList = new List<string>();
    private List<string> onDemandList = new List<string>();

    public static AssetManager Instance
    {
        get { return _instance; }
    }
    
    public DownloadResource DownloadResourceManager
    {
       get { return _downloadResourceManager; }
    }

    public List<string> PreloadList
    {
        get {return preloadList;}
    }

    public List<string> OnDemandList
    {
        get {return onDemandList;}
    }

    public void Awake()
    {
        _downloadResourceManager = null;
        _instance = this;
    }
    
    public void Start()
    {
    }
    
    public Dictionary<string, AssetBundle> GetBundles()
    {
        return assetBundles;
    }
    
    public Dictionary<string, AssetInfo> GetAssets()
    {
        return loadedAssetList;
    }
    
    public AssetInfo GetLoadedAsset(string id)
    {
        // Ids are stored lower-case, so lookups ignore case; null means nothing is cached under
        // that id.
        string idLC = id.ToLower();
        
        if(loadedAssetList.ContainsKey(idLC))
            return loadedAssetList[idLC];

        return null;
    }
    
    public void GetBundle(string bundleId, out AssetBundle ab)
    {
        bundleId = bundleId.ToLower();
        // Leaves ab null when the bundle is not loaded.
        assetBundles.TryGetValue(bundleId, out ab);
    }
    
    public List<string> GetAssetNamesFromBundle(string bundleId, string filter)
    {
        List<string> assets = new List<string>();

        // This does not load the bundle: an empty list comes back when bundles are disabled or the
        // bundle is not loaded yet.
        if (useBundles)
        {
            AssetBundle ab;
            GetBundle(bundleId, out ab);
            if (ab != null)
            {
                string[] assetNames = ab.GetAllAssetNames();
                for (int i=0; i < assetNames.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(filter)) {
                        // The filter is a case-sensitive substring test, so "icon" keeps
                        // "assets/bundles/ui_bundle/icon_a.png"; a null or empty filter keeps
                        // every name.
                        if(!assetNames[i].Contains(filter)) {
                            continue;
                        }
                    }
                    assets.Add(assetNames[i]);
                }
            } else {
            }
        } else {
        }

        return assets;
    }
    
    public string GetBundlePath()
    {
        string path = string.Empty;
        
        // Android reads bundles from inside the APK through the dataPath "!assets" form and iOS
        // from StreamingAssets; on any other platform the path is empty and LoadBundleAsync is
        // given just the bundle name.
        if (Application.platform == RuntimePlatform.Android)
        {
            path = Application.dataPath + "!assets/Bundles/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = Application.streamingAssetsPath + "/Bundles/";
        }

        return path;
    }
    
    IEnumerator _LoadScene(string id, System.Action cb=null)
    {
		// For "Forest_Merged_Bundle/Forest_Merged" this gives bundle "forest_merged_bundle" and
		// level "Forest_Merged"; the level keeps its case because GetSceneFromId does not lower
		// it.
		string bundleId = GetBundleFromId(id);
		string levelId = GetSceneFromId(id);
        
        yield return StartCoroutine(LoadBundleAsync(bundleId));
        yield return Application.LoadLevelAsync(levelId);
        // Unloaded with unloadAll false after the level has loaded, so objects already in the
        // scene stay alive.
        UnloadBundle(bundleId);
        cb();
        
        yield return null;
    }
    
    IEnumerator _LoadSceneAdditive(string id, System.Action cb=null)
    {
        //NOTE: if level doesn't have and additive scene don't even try loading and skip iteration
        if (!LevelInfoList.Instance.HasAdditiveScene(GetAssetIdFromBundlePath(id)))
        {
            cb();
            yield break;
        }

        // With the example id the bundle becomes "forest_additive_bundle" and the scene
        // "forest_additive", while the level check above uses GetAssetIdFromBundlePath's
        // "forest_merged".
        string bundleId = GetBundleFromId(id);
        string levelAdditiveId = GetAdditiveSceneFromId(id);
        
        bundleId = bundleId.Replace("_merged", "_additive");
        levelAdditiveId = levelAdditiveId.Replace("_merged", "_additive");

        bool bundleFound = false;

        // A missing additive bundle is not a failure: the callback only records whether the result
        // lacks "error", and cb runs either way.
        yield return StartCoroutine(LoadBundleAsync(bundleId,
            (result) =>
            {
                if (result.Contains("error") == false)
                {
	                bundleFound = true;
                }
            }
        ));

        if (bundleFound)
        {
            yield return Application.LoadLevelAdditiveAsync(levelAdditiveId);
            UnloadBundle(bundleId);
        }
        
        cb();
        
        yield return null;
    }
    
    public void LoadScene(string sceneName, System.Action cb=null)
    {
		// Temporary assets are dropped before the new scene starts loading; permanent ones stay
		// cached.
		PurgeAssets();

		//hack: check the provile profile name and load additive on high AA is present

	    StartCoroutine(_LoadScene(sceneName, ()=>{

		    // Only when the active render profile's enviro_detail contains "High" is the additive
		    // variant loaded after the base scene; otherwise cb runs right after the base scene.
		    if(RenderProfileManager.Instance.ActiveProfile != null
               && RenderProfileManager.Instance.ActiveProfile.enviro_detail.Contains("High"))
		    {
			    StartCoroutine(_LoadSceneAdditive(sceneName, ()=>{
				    if(cb != null)
					    cb();
			    }
			    ));
		    } else
		    {
			    if(cb != null)
				    cb();
		    }
	    }
	    ) );
    }
    
    public void LoadBundle(string bundle, System.Action<string> cb=null)
    {
        // The load's result is passed on: "error" on a failure, an empty string otherwise.
        StartCoroutine(LoadBundleAsync(bundle, (s)=>{
            if (cb != null)
                cb(s);
        }));
    }


    /*It's a proper self-contained function called from somewhere right before bringing up the preloader.
     It starts at index 0, reads element 0, executes "download-preload-bundle (0)", when download is completed it reads element 1, 
     executes "download-preload-bundle (1)", etc. It's a very simple loop with an "inline" download routine at each iteration.*/
    public IEnumerator DownloadPreloadAssetBundles()
    {
        // Each download is awaited before the next starts, so bundles are fetched one at a time.
        for(int i=0; i<preloadList.Count;i++)
        {
            yield return StartCoroutine(DownloadAssetBundle(preloadList[i]));
        }
    }

    bool IsBundleTaggedforDownload(string bundle)
    {
        return false;
    }

    public IEnumerator DownloadAssetBundle(string bundle)
    {
        // Without a download manager this only waits one frame; otherwise it polls every frame
        // until the request for this bundle reports complete.
        if(_downloadResourceManager)
        {
            //Download or get cached
            _downloadResourceManager.RequestResource(bundle);
            
            //Wait for request to be complete
            while(!_downloadResourceManager.IsRequestComplete(bundle))   
            {
                yield return null;
            }
        }
        
        yield return null;
    }

    public IEnumerator LoadBundleAsync(string bundle, System.Action<string> cb=null)
    {
        //NOTE: lowering the bundle name to prevent case sensitive bundle loading
        bundle = bundle.ToLower();
        
        // An already loaded bundle, or bundles being disabled, counts as success: the callback
        // gets an empty string at once and nothing is read.
        if (!useBundles || assetBundles.ContainsKey(bundle))
        {
            if (cb!=null)
                cb(string.Empty);
            yield break;
        }
        
        string url = GetBundlePath();
        url += bundle;

        if (IsBundleTaggedforDownload(bundle))
        {
            yield return StartCoroutine(DownloadAssetBundle(bundle));
            url = "res://" + bundle;
        }

        AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(url);
        // Suspends the coroutine until Unity has finished reading the bundle file.
        yield return ab;

        // A failed load leaves assetBundles unchanged and reports "error" to the callback.
        if (ab == null || ab.assetBundle == null)
        {
            if (cb != null)
                cb("error");

            yield break;
        }
        
        // Stored under the lower-case name, the key every other lookup here uses.
        assetBundles.Add(bundle, ab.assetBundle);
        if (cb != null && assetBundles[bundle] != null)
        {
            if (cb!=null)
                cb(string.Empty);
        }

        yield return null;
    }
    
    public void UnloadBundle(string bundle, bool unloadAll=false)
    {
        if (!useBundles)
            return;
            
        // Keys are lower-case but this method does not lower the name, so callers pass it already
        // lower-cased, as _LoadScene does with GetBundleFromId's result.
        if (assetBundles.ContainsKey(bundle))
        {
            assetBundles[bundle].Unload(unloadAll);
            assetBundles.Remove(bundle);
        }
        else
        {
        }

        // The download request is released even when the bundle was not in assetBundles.
        if (_downloadResourceManager)
        {
            _downloadResourceManager.ReleaseRequest(bundle);
        }
    }

    string GetAssetIdFromBundlePath(string path)
    {
        // Only the first segment is returned, with "_bundle" removed:
        // "forest_merged_bundle/forest_merged" gives "forest_merged", and an empty path gives an
        // empty string.
        path = path.ToLower();
        string[] chunks = path.Split('/');

        for (int i=0; i < chunks.Length; ++i)
        {
            string ch = chunks[i];
            if (ch.Contains("_bundle"))
            {
                ch = ch.Replace("_bundle", string.Empty);
            }
            return ch;
        }
        
        return string.Empty;
    }

    string GetBundleFromId(string assetId)
    {
    	assetId = assetId.ToLower();

        string[] bundlestring = assetId.Split('/');
       
        for (int j = 0; j < bundlestring.Length; j++)
        {
            // Returns the first lower-cased segment containing "_bundle", so "UI_Bundle/Icon.png"
            // gives "ui_bundle"; an id with no such segment gives an empty string, which
            // LoadAssetAsync and LoadAsset take to mean a Resources asset.
            if (bundlestring[j].IndexOf( "_bundle", 0, StringComparison.OrdinalIgnoreCase) != -1)
            {
				return bundlestring[j];
            }
        }
        return string.Empty;
    }
    
    string GetSceneFromId(string assetId)
    {
        string[] chunks = assetId.Split('/');
        
        // Only "bundle/scene" ids with exactly two segments are accepted; any other count yields
        // an empty string.
        if (chunks.Length != 2)
            return string.Empty;
        
        return chunks[1];
    }
    
    string GetAdditiveSceneFromId(string assetId)
    {
        string[] chunks = assetId.Split('/');
        
        if (chunks.Length != 2)
            return string.Empty;
            
        // "x_bundle/forest_merged" gives "forest_additive".
        return chunks[1].Replace("_merged", "_additive");
    }
    
    /// <summary>
    /// Awaits the asset's bundle, then reads the asset at "assets/bundles/" plus the id, so
    /// "ui_bundle/icon.png" becomes "assets/bundles/ui_bundle/icon.png"; a null result is still
    /// passed to the callback.
    /// </summary>
    IEnumerator LoadAssetAsync(string assetId, Action<UnityEngine.Object> loadedCallback, AssetStorage assetState=AssetStorage.PERMANENT, bool unloadBundle=false)
    {
        UnityEngine.Object returnObject = null;

        assetId = assetId.ToLower();

        float startLoadTime = Time.realtimeSinceStartup;
        string bundleId = GetBundleFromId(assetId);

        yield return StartCoroutine(LoadBundleAsync(bundleId));

        if (!string.IsNullOrEmpty(bundleId))
        {
            if (assetBundles.ContainsKey(bundleId))
            {
                // Checked after the bundle load, since another load may have cached this asset
                // while this coroutine waited.
                if (loadedAssetList.ContainsKey(assetId) == true)
                {
                    if(loadedCallback != null)
                        loadedCallback(loadedAssetList[assetId].obj);
                    yield break;
                }

                // Start a load operation for the asset.
                string finalAssetId = "assets/bundles/" + assetId;
                AssetBundleRequest abrequest = assetBundles[bundleId].LoadAssetAsync(finalAssetId);
                yield return abrequest;
                returnObject = abrequest.asset;
            }
        } else {
            ResourceRequest rr = Resources.LoadAsync(assetId);
            yield return rr;
            returnObject = rr.asset;
        }
        
        // Only non-null results are recorded, and the ContainsKey test keeps RegisterAsset's
        // Dictionary.Add from throwing on a duplicate id.
        if ((returnObject != null) && (!loadedAssetList.ContainsKey(assetId)))
            RegisterAsset(assetState, returnObject, assetId);

        if(loadedCallback != null)
            loadedCallback(returnObject);
        
        // The bundle is unloaded after the callback, with unloadAll false, so the returned object
        // stays usable.
        if (unloadBundle == true)
            UnloadBundle(bundleId);
    }
    
    public void LoadAllAssetsFromBundle(string bundleId, AssetStorage assetState=AssetStorage.PERMANENT)
    {
        if (!useBundles)
            return;

        // Bundles are kept under their lower-case names, as LoadBundleAsync stores them.
        bundleId = bundleId.ToLower();
        // Runs only when the bundle load reported no error, and registers each object under its
        // object name, not its path, skipping names already cached.
        Action<string> start = (err) => {
           
            if(!string.IsNullOrEmpty(err))
                return;

            UnityEngine.Object[] objects = assetBundles[bundleId].LoadAllAssets();
            for (int i=0; i<objects.Length; ++i)
            {
                if (!loadedAssetList.ContainsKey(objects[i].name))
                {
                    RegisterAsset(assetState, objects[i], objects[i].name);
                }
            }
        };
        
        // An already loaded bundle is handled at once in this frame; otherwise after the
        // asynchronous load finishes.
        if (!assetBundles.ContainsKey(bundleId))
        {
            LoadBundle(bundleId, start);
        }
        else
        {
            start(string.Empty);
        }
    }

    IEnumerator _LoadStreamingAssetAsync(string assetId, Action<UnityEngine.Object> loadedCallback)
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, assetId);
        WWW w = new WWW("file://" + filePath);
         
        yield return w;
        
        if (w.bytes.Length > 0)
        {
            AudioClip ac = null;
            
            if (assetId.EndsWith(".mp3")) {
                ac = w.GetAudioClip(false, true, AudioType.MPEG);
            }   
            if (assetId.EndsWith(".aif")) {
                ac = w.GetAudioClip(false, true, AudioType.AIFF);
            }
            if (assetId.EndsWith(".wav")) {
                ac = w.GetAudioClip(false, true, AudioType.WAV);
            }
            ac.name = assetId;
            loadedCallback(ac);
            w.Dispose();
        }
        else
        {
            // An empty read gives the callback null.
            loadedCallback(null);
            w.Dispose();
            yield break;
        }
    }

    public void LoadStreamingAsset(string assetId, Action<UnityEngine.Object> loadedCallback)
    {
        // Goes through LoadAssetAsync with permanent storage and no bundle unload.
        StartCoroutine(LoadAssetAsync(assetId, loadedCallback));
    }
    
    public void LoadAsset(string assetId, Action<UnityEngine.Object> loadedCallback, AssetStorage assetState=AssetStorage.PERMANENT, bool unloadBundle=false)
    {
        // A cache hit calls back synchronously in this frame; a miss starts LoadAssetAsync and
        // calls back on a later frame.
        AssetInfo info = GetLoadedAsset(assetId.ToLower());
        if (info != null && info.obj != null)
        {
            if(loadedCallback != null)
                loadedCallback(info.obj);
            return;
        }
        
        StartCoroutine(LoadAssetAsync(assetId, loadedCallback, assetState, unloadBundle));
    }
    
    /// <summary>
    /// Synchronous variant that never loads a bundle: an asset whose bundle is not already in
    /// assetBundles comes back null, and ids without a bundle segment use Resources.Load.
    /// </summary>
    public UnityEngine.Object LoadAsset(string assetId, AssetStorage assetState=AssetStorage.PERMANENT)
    {
        assetId = assetId.ToLower();
        
        float startLoadTime = Time.realtimeSinceStartup;
        UnityEngine.Object returnObject = null;

        string bundleId = GetBundleFromId(assetId);
        
        if (!string.IsNullOrEmpty(bundleId))
        {
            if (assetBundles.ContainsKey(bundleId))
            {
                if (loadedAssetList.ContainsKey(assetId))
                {
                    returnObject = loadedAssetList[assetId].obj;
                }
                else
                {
                    string finalAssetId = "assets/bundles/" + assetId;
                    returnObject = assetBundles[bundleId].LoadAsset(finalAssetId);
                }
            } else {
               
            }
        } else {
            returnObject = Resources.Load(assetId);
        }

        if ((returnObject != null) && (!loadedAssetList.ContainsKey(assetId)))
            RegisterAsset(assetState, returnObject, assetId);

       
        return returnObject;
    }
    
    void RegisterAsset(AssetStorage assetState, UnityEngine.Object returnObject, string assetId)
    {
        // Dictionary.Add throws on an existing id, so callers check loadedAssetList first.
        switch (assetState)
        {
        case AssetStorage.PERMANENT:
            AssetInfo perma = new AssetInfo();
            perma.obj = returnObject;
            perma.temporary = false;
            loadedAssetList.Add(assetId, perma);
            break;
        case AssetStorage.TEMPORARY:
            AssetInfo temp = new AssetInfo();
            temp.obj = returnObject;
            temp.temporary = true;
            loadedAssetList.Add(assetId, temp);
            break;
        case AssetStorage.CUSTOM:
            break;
        default:
            break;
        }
    }
    
    public void PurgeAssets()
    {
        // Keys are collected first because removing from a dictionary while enumerating it throws.
        List<string> removeList = new List<string>();
        
        foreach(string key in loadedAssetList.Keys)
        {
            if (loadedAssetList[key].temporary == true)
                removeList.Add(key);
        }
            
        for (int i=0; i < removeList.Count; ++i)
        {
            string key = removeList[i];
            loadedAssetList[key] = null;
            loadedAssetList.Remove(key);
        }
    }
    
    public void UnloadAsset(string assetId)
    {
        assetId = assetId.ToLower();
        // Unknown ids are ignored; this only forgets the cache entry and does not unload the
        // object.
        if (loadedAssetList.ContainsKey(assetId))
        {
            loadedAssetList[assetId] = null;
            loadedAssetList.Remove(assetId);
        }
        else
        {
        }
    }
    
        
    /// <summary>
    /// Cache entry holding the loaded object and whether PurgeAssets may drop it.
    /// </summary>
    public class AssetInfo
    {
        public UnityEngine.Object obj;
        public bool temporary;
    }
}
}
