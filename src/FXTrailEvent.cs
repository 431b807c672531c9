/*
 * Turns emission of the trail component on the track's prefab instance on or off.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

[System.Serializable, FXEvent(typeof(FXTrailTrack))]
public class FXTrailEvent : FXEvent
{
    public bool emit = false;
    public float lifeTime = 0.5f;

    public override void StartEvent()
    {
        if (parentTrack != null && parentTrack.PrefabInstance != null)
        {
            SmoothTrail trail = parentTrack.PrefabInstance.GetComponent<SmoothTrail>();

            if (trail != null)
            {
                trail.Emit = emit;

                if (emit)
                {
                    // The lifetime is set only when turning emission on; when emit is false, the
                    // previous lifetime is kept.
                    trail.TrailData.Lifetime = lifeTime;
                }
            }
        }
    }
}
