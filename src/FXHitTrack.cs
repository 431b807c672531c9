/*
 * Marker track that uses no prefab and adds no behaviour beyond FXTrack.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXHitTrack : FXTrack
{
    public override bool UsesPrefab()
    {
        return false;
    }
}
