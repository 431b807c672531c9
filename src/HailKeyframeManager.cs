/*
 * Builds the shared clip lookup that HailKeyframeAnimator reads. Awake publishes Instance. Start
 * reads the keyframeConfig JSON from Resources, and for each entry flagged useBaked it records the
 * id in UseBakedMesh and loads that id's DB prefab through AssetManager. The load callback copies
 * the prefab's HailKeyframeInfo clips into KeyframeDB, keyed by clip id, so a key exists only
 * after its callback has run.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELNEZA;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class HailKeyframeManager : MonoBehaviour
{
    /// <summary>
    /// When true, Start stops before reading the config and leaves both lookups empty.
    /// </summary>
    public static bool forceSkinnedOnly = false;

    public static string keyframeConfigFile = "keyframeConfig";
    public static HailKeyframeManager Instance { get; private set; }

    Dictionary<string, HailKeyframeInfo.KeyframeInfo> keyframeDB = new Dictionary<string, HailKeyframeInfo.KeyframeInfo>();
    /// <summary>
    /// Used as a set of baked ids; the values stored here are empty strings.
    /// </summary>
    Dictionary<string, string> useBakedMesh = new Dictionary<string, string>();

    List<KeyframeConfigInfo> config = new List<KeyframeConfigInfo>();

    [System.Serializable]
    public class KeyframeConfigInfo
    {
        /// <summary>
        /// The JSON "id" maps to file, which names the DB prefab to load.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string file = string.Empty;
        [JsonProperty(PropertyName = "useBaked")]
        public bool useBaked = false;
    }


    public Dictionary<string, string> UseBakedMesh
    {
        get { return useBakedMesh; }
    }

    public Dictionary<string, HailKeyframeInfo.KeyframeInfo> KeyframeDB
    {
        get
        {
            return keyframeDB;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        TextAsset keyframeConfigJson = Resources.Load<TextAsset>(keyframeConfigFile);
        if (keyframeConfigJson == null || HailKeyframeManager.forceSkinnedOnly)
        { return; }

        config = JsonConvert.DeserializeObject<List<KeyframeConfigInfo>>(keyframeConfigJson.text);

        for (int i = 0; i < config.Count; ++i)
        {
            if (config[i].useBaked)
            {
                string id = config[i].file;

                // A repeated config id is recorded once but still triggers another load, and that
                // load's clips are then skipped as duplicates.
                if (!useBakedMesh.ContainsKey(id))
                {
                    useBakedMesh.Add(id, string.Empty);
                }
                BELNEZA.AssetManager.Instance.LoadAsset("characterskeyframe_bundle/DB/" + id + "_db.prefab", (fallbackObj) =>
                {
                    GameObject obj = fallbackObj as GameObject;
                    if (obj == null)
                    {
                        Debug.LogError("Characters Keyframe: Cannot find db for " + id);
                    }
                    else
                    {
                        HailKeyframeInfo keyInfo = obj.GetComponent<HailKeyframeInfo>();

                        for (int j = 0; j < keyInfo.KeyFrameList.Count; ++j)
                        {
                            string key = keyInfo.KeyFrameList[j].id;

                            // The first clip loaded under a key wins, and later duplicates are
                            // ignored.
                            if (!keyframeDB.ContainsKey(key))
                            {
                                keyframeDB.Add(key, keyInfo.KeyFrameList[j]);
                            }
                        }
                    }
                }, BELNEZA.AssetManager.AssetStorage.PERMANENT, false);

            }
        }
    }
}
