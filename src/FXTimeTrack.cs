/*
 * Sets the container's time scale each update from a curve sampled at time divided by fxLength.
 * The fraction is not clamped, so times past the end sample the curve beyond 1.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXTimeTrack : FXTrack
{
    public override bool UsesPrefab()
    {
        return false;
    }

    public AnimationCurve timeScale = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public override void UpdateTrack(float time)
    {
        if (!IsActive)
            return;
        base.UpdateTrack(time);
        if(parentContainer == null) return;
        if (parentContainer.fxLength > 0)
        {
            var t = time / parentContainer.fxLength;
            parentContainer.SetTimeScale(timeScale.Evaluate(t));
        }
    }
}
