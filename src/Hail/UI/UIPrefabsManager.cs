/*
 * Loads UI prefabs either from Resources or through BELNEZA.AssetManager, in PERMANENT or
 * TEMPORARY storage according to permanentLoad. Relative paths get a "ui_bundle/" prefix, and
 * every AssetManager path gets a ".prefab" suffix. LoadInternal can instantiate the result and
 * returns either the GameObject or its component of type T. Outside play mode, or without an
 * AssetManager instance, only Resources loads return anything. PrefabExists checks the ui bundle
 * when bundles are used, and the file system otherwise.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI {
	[ExecuteInEditMode]
public class UIPrefabsManager {

    /// <summary>
    /// Always passes false for absolutePath, so the "ui_bundle/" prefix is added. Outside play
    /// mode, or without an AssetManager, nothing loads and the callback is never called.
    /// </summary>
    public static void LoadAsync(string prefab, Action<UnityEngine.Object> loadedCallback = null, bool permanentLoad = false)
	{
		LoadInternalAsync<GameObject>(prefab, loadedCallback, false, permanentLoad);
	}
	
	public static GameObject Load(string prefab, bool absolutePath = false, bool instantiate = true, bool resourceLoad = false, bool permanentLoad = false)
	{
		return LoadInternal<GameObject>(prefab,absolutePath,instantiate,resourceLoad,permanentLoad);
	}

	/// <summary>
	/// Always instantiates, so each call returns a component on a new instance.
	/// </summary>
	public static T Load<T>(string prefab, bool absolutePath = false, bool resourceLoad = false, bool permanentLoad = false) where T : UnityEngine.Object
	{
		return LoadInternal<T>(prefab,absolutePath,true,resourceLoad,permanentLoad);
	}

    /// <summary>
    /// Does not instantiate: it reads the sprite from the Image on the prefab asset itself, and no
    /// scene object is created.
    /// </summary>
    public static Sprite LoadSprite(string prefab, bool absolutePath = false,  bool resourceLoad = false, bool permanentLoad = false)
	{
		var img = LoadInternal<Image>(prefab,absolutePath,false,resourceLoad,permanentLoad);

		if( img == null )
		{
			return null;
		}

		return img.sprite;
	}

	private static void LoadInternalAsync<T>(string prefab, Action<UnityEngine.Object> loadedCallback, bool absolutePath=false, bool permanentLoad = false) where T : UnityEngine.Object
	{
        BELNEZA.AssetManager.AssetStorage storage = BELNEZA.AssetManager.AssetStorage.TEMPORARY;
        if (permanentLoad)
        {
            storage = BELNEZA.AssetManager.AssetStorage.PERMANENT;
        }

		if( Application.isPlaying && BELNEZA.AssetManager.Instance != null ) 
		{
			if( absolutePath )
			{				
                BELNEZA.AssetManager.Instance.LoadAsset(prefab + ".prefab", loadedCallback, storage, false );
			}
			else
			{
                BELNEZA.AssetManager.Instance.LoadAsset( "ui_bundle/" + prefab + ".prefab", loadedCallback, storage, false );
			}
		}
	}
	private static T LoadInternal<T>(string prefab, bool absolutePath=false, bool instantiate = true, bool resourceLoad=false, bool permanentLoad = false) where T : UnityEngine.Object
    {
        GameObject obj = null;
        BELNEZA.AssetManager.AssetStorage storage = BELNEZA.AssetManager.AssetStorage.TEMPORARY;
        if (permanentLoad)
        {
            storage = BELNEZA.AssetManager.AssetStorage.PERMANENT;
        }

        // A Resources load ignores absolutePath and storage, and also works outside play mode.
        if (resourceLoad)
        {
            obj = Resources.Load<GameObject>(prefab);
        }
        else if (Application.isPlaying && BELNEZA.AssetManager.Instance != null) 
		{
            if (absolutePath)
            {
                obj = BELNEZA.AssetManager.Instance.LoadAsset(prefab + ".prefab", storage ) as GameObject;
            }
            else
            {
                // Example: "Hail/MainUI" is requested as "ui_bundle/Hail/MainUI.prefab".
                obj = BELNEZA.AssetManager.Instance.LoadAsset( "ui_bundle/" + prefab + ".prefab", storage ) as GameObject;
            }
		} 
		else 
		{
			return (T) (object) null;
		}
		
		if(obj == null)
		{
			return (T)(object)null;
		}

		if( instantiate )
		{
			obj = GameObject.Instantiate(obj);

			if (obj == null)
			{
				return (T) (object) null;
			}
		}
		
		// When T is GameObject, the instance, or the asset if nothing was instantiated, is
		// returned as is.
		if(typeof(T).Equals(typeof(GameObject)))
		{
			return obj as T;
		}
		
		T component = obj.GetComponent<T>();
		if (component == null)
		{
			// Only an instance created here is destroyed. A prefab asset loaded without
			// instantiation is left alone.
			if (instantiate)
			{
				UnityEngine.Object.Destroy(obj);
			}
			
			return (T) (object) null;
		}
		
		return component;
	}

	public static bool PrefabExists(string fullPath)
	{
		if ( BELNEZA.AssetManager.useBundles )
		{
			AssetBundle bundle;
			BELNEZA.AssetManager.Instance.GetBundle( "ui_bundle",	out bundle );

			// Looks up names in lower case under assets/bundles/. Example: "Hail/MainUI" becomes
			// "assets/bundles/hail/mainui.prefab".
			string lookupPath = "assets/bundles/" + fullPath.ToLower() + ".prefab";
			
			if ( bundle != null && bundle.Contains( lookupPath ) )
			{
				return true;
			}

			return false;
		}

		// Joins the bundle path, fullPath and ".prefab" with no separator added.
		return File.Exists( BELNEZA.AssetManager.Instance.GetBundlePath() + fullPath + ".prefab" );
	}
}
}
