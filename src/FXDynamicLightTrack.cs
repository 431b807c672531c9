/*
 * Controls a point-light prefab instance over the effect. Awake can gate the track on the render
 * profile's point-light setting. Initialize puts the PointLightController into a reset state with
 * updating off and intensity 0. Stop and Reset disable the controller while turning preview on.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXDynamicLightTrack : FXTrack
{
    public override void Awake()
    {
        // When launched from the menu, activity defaults to on and then follows the profile's
        // fx_point_lights flag.
        if(Setup.fromMenu)
        {
            IsActive = true;
            if (RenderProfileManager.GetActiveProfile() != null)
                IsActive = RenderProfileManager.GetActiveProfile().fx_point_lights;
        }
        base.Awake();
    }

    public override void Reset()
    {
        base.Reset();
        Stop();
    }

    public override void Stop()
    {
        if (PrefabInstance)
        {
            PointLightController p = PrefabInstance.GetComponent<PointLightController>();
            if (p)
            {
                p.enablePreview = true;
                p.enabled = false;
            }
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        // Relies on base.Initialize having produced PrefabInstance. Preview is enabled only
        // outside play mode.
        if (PrefabInstance.GetComponent<PointLightController>() != null)
        {
            PrefabInstance.GetComponent<PointLightController>().updateLight = false;
            PrefabInstance.GetComponent<PointLightController>().ResetTimers();
            PrefabInstance.GetComponent<PointLightController>().currentIntensity = 0f;

            if(!Application.isPlaying)
                PrefabInstance.GetComponent<PointLightController>().enablePreview = true;
        }
    }
}
