/*
 * Two timeline tracks that drive render mixers instead of spawning prefabs. On each update they
 * turn the clip time into progress from 0 to 1 and push up to three override channels (MOVE, HIT,
 * AILMENT) into a RenderGlobals mixer. The UI lighting track animates color, multiplier and
 * contribution on UIVertexLightMixer. The vignette track keeps a fixed multiplier and animates
 * only contribution on VignetteMixer. Both run the base event processing first and do nothing
 * while inactive.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

#region uilightingtrack

[System.Serializable]
[ExecuteInEditMode]
public class FXUILightingTrack : FXTrack
{
	/// <summary>
	/// The three flags gate the channels independently: baseActive writes MOVE, additiveActive
	/// writes HIT and anotherAdditiveActive writes AILMENT, and several can be on at once.
	/// </summary>
	public bool additiveActive = false;
	public bool anotherAdditiveActive = false;

	public bool baseActive = true;

	public Gradient uiColorOverride = new Gradient();
	public AnimationCurve multiplierOverride = AnimationCurve.Linear(0f, 1f, 1f, 1f);
	/// <summary>
	/// Contribution defaults to a flat zero curve, so a newly enabled channel pushes zero
	/// contribution until the curve is edited. The multiplier defaults to a flat 1.
	/// </summary>
	public AnimationCurve contribution = AnimationCurve.Linear(0f, 0f, 1f, 0f);

	public Gradient uiColorOverride2 = new Gradient();
	public AnimationCurve multiplierOverride2 = AnimationCurve.Linear(0f, 1f, 1f, 1f);
	public AnimationCurve contribution2 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

	public Gradient uiColorOverride3 = new Gradient();
	public AnimationCurve multiplierOverride3 = AnimationCurve.Linear(0f, 1f, 1f, 1f);
	public AnimationCurve contribution3 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

	public FXUILightingTrack()
		: base()
	{
	}

	/// <summary>
	/// No prefab is spawned; the track only writes mixer channels.
	/// </summary>
	public override bool UsesPrefab()
	{
		return false;
	}

	public override void UpdateTrack(float time)
	{
		if (!IsActive)
		{
			return;
		}
		base.UpdateTrack(time);

		if (this.parentContainer == null)
		{
			return;
		}

		if (RenderGlobals.Instance && parentContainer.fxLength > 0)
		{
			// Progress is time divided by the container length, then clamped. For fxLength 2, time
			// 0.5 gives 0.25, and time 3 gives 1.5, which is clamped to 1, so curves are always
			// sampled over 0..1. The fxLength > 0 check above keeps this from dividing by zero.
			float p = time / parentContainer.fxLength;
			p = Mathf.Clamp(p, 0f, 1f);

			if (baseActive)
				RenderGlobals.Instance.UIVertexLightMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.MOVE, uiColorOverride.Evaluate(p), multiplierOverride.Evaluate(p), contribution.Evaluate(p));

			if (additiveActive)
				RenderGlobals.Instance.UIVertexLightMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.HIT, uiColorOverride2.Evaluate(p), multiplierOverride2.Evaluate(p), contribution2.Evaluate(p));

			if (anotherAdditiveActive)
				RenderGlobals.Instance.UIVertexLightMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.AILMENT, uiColorOverride3.Evaluate(p), multiplierOverride3.Evaluate(p), contribution3.Evaluate(p));
		}
	}

}

#endregion

#region vignette track

[System.Serializable]
[ExecuteInEditMode]
public class FXVignetteTrack : FXTrack
{
	public bool additiveActive = false;
	public bool anotherAdditiveActive = false;

	public bool baseActive = true;

	/// <summary>
	/// Here the multiplier is a constant, 100 by default, passed unchanged on each update; only
	/// contribution follows progress.
	/// </summary>
	public float multiplierOverride = 100f;
	public AnimationCurve contribution = AnimationCurve.Linear(0f, 0f, 1f, 0f);

	public float multiplierOverride2 = 100f;
	public AnimationCurve contribution2 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

	public float multiplierOverride3 = 100f;
	public AnimationCurve contribution3 = AnimationCurve.Linear(0f, 0f, 1f, 0f);

    public FXVignetteTrack()
		: base()
	{
	}

	public override bool UsesPrefab()
	{
		return false;
	}

    public override void Awake()
    {
        // From the menu, the active render profile's vignette setting decides whether the track
        // runs, and it defaults to on when no profile is active. Elsewhere IsActive keeps its
        // current value. base.Awake runs afterwards, so parentContainer is still resolved.
        if (Setup.fromMenu)
        {
            IsActive = true;
            if (RenderProfileManager.GetActiveProfile() != null)
            {   
                IsActive = RenderProfileManager.GetActiveProfile().postfx_vignette;
            }
        }
        base.Awake();
    }

	public override void UpdateTrack(float time)
	{
		if (!IsActive)
		{
			return;
		}

		base.UpdateTrack(time);

		if (RenderGlobals.Instance && parentContainer.fxLength > 0)
		{
			float p = time / parentContainer.fxLength;
			p = Mathf.Clamp(p, 0f, 1f);

			if (RenderGlobals.Instance != null)
			{
                if (baseActive)
                    RenderGlobals.Instance.VignetteMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.MOVE, multiplierOverride, contribution.Evaluate(p));

                if (additiveActive)
                    RenderGlobals.Instance.VignetteMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.HIT, multiplierOverride2, contribution2.Evaluate(p));

                if (anotherAdditiveActive)
                    RenderGlobals.Instance.VignetteMixer.SetOverrideChannel(RenderGlobals.OverrideChannel.AILMENT, multiplierOverride3, contribution3.Evaluate(p));
			}
		}
	}
}

#endregion
