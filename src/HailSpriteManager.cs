/*
 * Loads four atlas prefabs at Start and renames each so its name becomes its key. Those keys map
 * to the objects' HailSpriteAtlas components, and Fixup runs on each. Lookups either target one
 * atlas by key or scan all atlases for the first match. Awake publishes the instance as a static
 * singleton, so lookups made before Start see an empty map and return null.
 */
using System.Collections.Generic;
using UnityEngine;

public class HailSpriteManager : MonoBehaviour
{
    private Dictionary<string, HailSpriteAtlas> spriteAtlas = new Dictionary<string, HailSpriteAtlas>();    // Allows multiple atlases.
    public static HailSpriteManager Instance
    {
        get{ return _instance; }
    }
    static HailSpriteManager _instance = null;
    
    void Awake()
    {
        // Each Awake overwrites the static reference, so Instance returns the manager that awoke
        // most recently.
        _instance = this;
    }
    // Use this for initialization
    void Start()
    {
        List<GameObject> atlasObjs = new List<GameObject>();

        GameObject obj = BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/atlas/hailatlas_cardart.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT) as GameObject; obj.name ="HailAtlas_CardArt";
        atlasObjs.Add(obj);
        obj = BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/atlas/hailatlas_cardart02.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT) as GameObject; obj.name = "HailAtlas_CardArt02";
        atlasObjs.Add(obj);
        obj = BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/atlas/hailatlas_cardarttowers.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT) as GameObject; obj.name = "HailAtlas_CardArtTowers";
        atlasObjs.Add(obj);
        obj = BELNEZA.AssetManager.Instance.LoadAsset("ui_bundle/atlas/hailatlas_global.prefab", BELNEZA.AssetManager.AssetStorage.PERMANENT) as GameObject; obj.name = "HailAtlas_Global";
        atlasObjs.Add(obj);

        spriteAtlas.Clear();
        for (int index = 0; index < atlasObjs.Count; index++)
        {
            // Dictionary.Add throws if two loaded objects carry the same name; the distinct
            // renames above prevent that.
            spriteAtlas.Add(atlasObjs[index].name, atlasObjs[index].GetComponent<HailSpriteAtlas>());
            atlasObjs[index].GetComponent<HailSpriteAtlas>().Fixup();
        }

    }

    public Sprite GetSprite(string atlasId, string spriteId)
    {
        Sprite result = null;

        if (spriteAtlas.ContainsKey(atlasId))
        {
            // An unknown atlas key or a null or empty sprite id both yield null.
            if (!string.IsNullOrEmpty(spriteId))
                spriteAtlas[atlasId].GetSprite(spriteId, out result);    
        }

        return result;
    }

    public Sprite GetSprite( string spriteId ) {
        Sprite result   = null;
        // Stops at the first atlas whose lookup finds the sprite, so with duplicate sprite names
        // the winner depends on dictionary enumeration order.
        foreach( var pair in spriteAtlas ) {
            if( spriteAtlas[pair.Key] != null ) {
                spriteAtlas[pair.Key].GetSprite( spriteId, out result );
            }
            if( result != null ) {
                break;
            }
        }
        return result;
    }
}
