/*
 * Holds flight and hit projectile objects, kept out of JSON, and uses no prefab of its own.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXProjectileTrack : FXTrack
{
    [JsonIgnore]
    public GameObject flightProjectile, hitProjectile;

    public override bool UsesPrefab()
    {
        return false;
    }
}
