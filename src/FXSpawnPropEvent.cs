/*
 * Registers a prop from the track's prefab instance under propId. If the manager returns one, it
 * gets the instance's transform info and is activated.
 */
using UnityEngine;

[System.Serializable, FXEvent( typeof( FXPropTrack ) )]
public class FXSpawnPropEvent : FXEvent
{
    public string propId = string.Empty;

    public override void StartEvent()
    {
        GameObject newProp = FXPropManager.Instance.RegisterProp(parentTrack.PrefabInstance, propId);

        if (newProp != null)
        {
            newProp.GetComponent<FXTransform>().Initialize(parentTrack.PrefabInstance.GetComponent<FXTransform>().transformInfo);
            newProp.SetActive(true);
        }
    }
}
