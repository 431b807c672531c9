/*
 * Keeps a registry of FX instances spawned by EC events, keyed by instance id, so the track can
 * stop them later. UnRegisterFXInstance stops and removes one entry. ClearPrefab stops every entry
 * with looping off but leaves them in the dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXECTrack : FXTrack
{
    /// <summary>
    /// Excluded from both Unity and JSON serialization, so the registry is always runtime-only.
    /// </summary>
    [System.NonSerialized] [JsonIgnore]
    private Dictionary<string, FX> activeFX = new Dictionary<string, FX>();

    public override bool UsesPrefab()
    {
        return false;
    }

    public override void ClearPrefab()
    {
        base.ClearPrefab();
        foreach (var fx in activeFX)
        {
            fx.Value.loop = false;
            fx.Value.Stop();
        }
    }

    public void RegisterFXInstance(FXSpawnECEvent fxEvent)
    {
        // A duplicate id is ignored, keeping the first registered instance.
        if (!activeFX.ContainsKey(fxEvent.instanceId))
            activeFX.Add(fxEvent.instanceId, fxEvent.instance);
    }

    public void UnRegisterFXInstance(string id)
    {
        if (activeFX.ContainsKey(id))
        {
            activeFX[id].loop = false;
            activeFX[id].Stop();
            activeFX.Remove(id);
        }
    }
}
