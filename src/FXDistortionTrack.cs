/*
 * Drives the distortion mixer from the track's position within its effect. Each update turns
 * elapsed time into a 0–1 fraction of the container's fxLength. For each enabled layer, it pushes
 * a fixed multiplier and a curve-sampled contribution into the MOVE or HIT override channel.
 * Nothing runs unless IsActive is true.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXDistortionTrack : FXTrack
{
    public bool baseActive = true;
    public bool additiveActive;
    public float multiplierOverride = 100f;
    /// <summary>
    /// The default curves are flat at 0, so a layer contributes nothing until its curve is edited.
    /// </summary>
    public AnimationCurve contribution = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public float multiplierOverride2 = 100f;
    public AnimationCurve contribution2 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    public override bool UsesPrefab()
    {
        return false;
    }

    public override void Awake()
    {
        // When launched from the menu, activity defaults to on and then follows the active
        // profile's distortion switch, all before base.Awake runs.
        if (Setup.fromMenu)
        {
            IsActive = true;
            if (RenderProfileManager.GetActiveProfile() != null)
                IsActive = RenderProfileManager.GetActiveProfile().postfx_distortion;
        }
        base.Awake();
    }

    public override void UpdateTrack(float time)
    {
        if (!IsActive)
            return;
        base.UpdateTrack(time);
        if (parentContainer.fxLength > 0)
        {
            // Example: time 1.5 with fxLength 3 gives t = 0.5. Times past the end clamp to 1, so
            // the curves hold their final value.
            var t = time / parentContainer.fxLength;
            t = Mathf.Clamp(t, 0, 1);
            if (RenderGlobals.Instance != null)
            {
                if (baseActive)
                    RenderGlobals.Instance.DistortionMixer.SetOverrideChannel(
                        RenderGlobals.OverrideChannel.MOVE,
                        multiplierOverride,
                        contribution.Evaluate(t));

                if (additiveActive)
                    RenderGlobals.Instance.DistortionMixer.SetOverrideChannel(
                        RenderGlobals.OverrideChannel.HIT,
                        multiplierOverride2,
                        contribution2.Evaluate(t));
            }
        }
    }
}
