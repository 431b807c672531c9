/*
 * Asks the owning track to unregister the instance named by instanceId, and does nothing when that
 * id is null or empty.
 */
using UnityEngine;

[System.Serializable, FXEvent(typeof(FXECTrack))]
public class FXStopECEvent : FXEvent
{
    public string instanceId = string.Empty;

    public override void StartEvent()
    {
        if (!string.IsNullOrEmpty(instanceId))
        {
            FXECTrack track = parentTrack as FXECTrack;
            track.UnRegisterFXInstance(instanceId);
        }
    }
}
