/*
 * Owns instantiated props. RegisterProp instantiates a prefab, tags it with an FXProp and files it
 * by id or in a no-id list. UnRegisterPropById destroys one prop by id, and ClearPool destroys all
 * of them and runs when the manager is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FXPropManager : MonoBehaviour
{
    public static FXPropManager Instance;

    public Dictionary<string, FXProp> PropList = new Dictionary<string, FXProp>();

    public List<FXProp> NoIdPropList = new List<FXProp>();

    public void Awake()
    {
        Instance = this;
    }

    public void OnDestroy()
    {
        ClearPool();
    }

    public void ClearPool()
    {

        // Unity defers Destroy and the dictionary is not changed inside the loop, so iterating its
        // keys stays valid.
        foreach (string key in PropList.Keys)
        {
            if (PropList[key] != null)
            {
                DeleteProp(PropList[key].gameObject);
            }
        }

        for (int i = 0; i < NoIdPropList.Count; ++i)
        {
            if (NoIdPropList[i] != null)
            {
                DeleteProp(NoIdPropList[i].gameObject);
            }
        }

        PropList.Clear();
        NoIdPropList.Clear();

    }

    void DeleteProp(GameObject g)
    {
        GameObject.Destroy(g);
    }

    public void UnRegisterPropById(string id)
    {
        // Unknown ids are ignored.
        if (PropList.ContainsKey(id))
        {
            DeleteProp(PropList[id].gameObject);
            PropList.Remove(id);
        }
    }

    //REGISTER PROP

    public GameObject RegisterProp(GameObject prefab, string id = "")
    {

        // A taken id returns null without instantiating anything; empty ids are never checked for
        // duplicates.
        if(!string.IsNullOrEmpty(id) && PropList.ContainsKey(id))
        {
            return null;
        }

        GameObject inst = GameObject.Instantiate(prefab);

        FXProp fProp = inst.AddComponent<FXProp>();

        fProp.propId = id;
            
        if (string.IsNullOrEmpty(fProp.propId))
        {
            NoIdPropList.Add(fProp);
        }
        else
        {
            PropList.Add(fProp.propId, fProp);

            // Only props with an id are renamed, e.g. id "crate" gives "prop_crate".
            inst.name = "prop_" + id;
        }

        
        return inst;
    }
}
