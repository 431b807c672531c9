/*
 * Scales the container's GameObject uniformly over the effect. It samples a scale curve at
 * normalized time and multiplies the result by a contribution factor that is computed once per run
 * from the effect length.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXScaleTrack : FXTrack
{
    public override bool UsesPrefab()
    {
        return false;
    }

    public AnimationCurve scale = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public AnimationCurve contributionOverTimeMultiplier = AnimationCurve.Linear(0f, 1f, 1f, 1f);

    private float contribution = 1f;
    private bool setContribution = false;
    public override void Initialize()
    {
        base.Initialize();
        // Clearing the flag makes the next update recompute the contribution.
        setContribution = false;
    }
    public override void UpdateTrack(float time)
    {
        if (!IsActive)
            return;
        base.UpdateTrack(time);
        if(parentContainer == null)
            return;
        if (parentContainer.fxLength > 0)
        {
            // The curve is sampled at fxLength itself rather than at normalized time. A result at
            // or above fxLength falls back to 1: with fxLength 2, a value of 3 becomes 1 while 1.5
            // is kept.
            if(!setContribution)
            {
                contribution = contributionOverTimeMultiplier.Evaluate(parentContainer.fxLength);
                if (contribution >= parentContainer.fxLength)
                    contribution = 1f;
                setContribution = true;
            }
            var t = time / parentContainer.fxLength;
            var val = scale.Evaluate(t);
            var val2 = val * contribution;
            // Scale never drops below 1: a curve value of 0.5 with contribution 1.5 gives 0.75,
            // which is raised to 1. Time is not clamped here.
            if (val2 < 1f)
                val2 = 1f;
            parentContainer.gameObject.transform.localScale = Vector3.one * val2;
        }
    }
}
