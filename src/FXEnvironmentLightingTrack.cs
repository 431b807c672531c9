/*
 * Feeds the global vertex light mixer from up to three independent layers. Each layer has its own
 * enable flag, color gradient, multiplier curve and contribution curve, all sampled at the
 * effect's normalized time. The base layer writes the MOVE channel, the additive layer writes HIT,
 * and the second additive layer writes AILMENT, so enabling several layers fills several channels
 * in one update.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXEnvironmentLightingTrack : FXTrack
{
    public bool baseActive = true;
    public Gradient environmentColorOverride = new Gradient();
    /// <summary>
    /// Multiplier curves default flat at 1 and contribution curves flat at 0, so an unedited layer
    /// adds nothing.
    /// </summary>
    public AnimationCurve multiplierOverride = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public AnimationCurve contribution = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    public bool additiveActive;
    public Gradient environmentColorOverride2 = new Gradient();
    public AnimationCurve multiplierOverride2 = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public AnimationCurve contribution2 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    public bool anotherAdditiveActive;
    public Gradient environmentColorOverride3 = new Gradient();
    public AnimationCurve multiplierOverride3 = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public AnimationCurve contribution3 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    public override bool UsesPrefab()
    {
        return false;
    }

    public override void UpdateTrack(float time)
    {
        if (!IsActive)
            return;

        base.UpdateTrack(time);
        if(parentContainer == null)
        {
            return;
        }
        // Skipped when there is no RenderGlobals or when fxLength is 0, which also keeps the
        // division below from dividing by zero. Example: time 0.9 with fxLength 0.6 gives 1.5,
        // clamped to 1.
        if (RenderGlobals.Instance && parentContainer.fxLength > 0)
        {
            var t = time / parentContainer.fxLength;
            t = Mathf.Clamp(t, 0, 1);
            if(baseActive)
                RenderGlobals.Instance.GlobalVertexLightMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.MOVE, environmentColorOverride.Evaluate(t), multiplierOverride.Evaluate(t), contribution.Evaluate(t));

            if(additiveActive)
                RenderGlobals.Instance.GlobalVertexLightMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.HIT, environmentColorOverride2.Evaluate(t), multiplierOverride2.Evaluate(t), contribution2.Evaluate(t));

            if(anotherAdditiveActive)
                RenderGlobals.Instance.GlobalVertexLightMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.AILMENT, environmentColorOverride3.Evaluate(t), multiplierOverride3.Evaluate(t), contribution3.Evaluate(t));
        }
    }
}
