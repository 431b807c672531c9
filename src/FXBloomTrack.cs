/*
 * Drives up to three bloom override channels over the length of an effect. UpdateTrack turns the
 * time into a fraction of the parent container's fxLength. For each enabled flag it passes that
 * flag's multiplier and curve value to the bloom mixer. OnDestroy replays the final time, so the
 * curves' end values are the last ones applied.
 */
using UnityEngine;
using System;

[Serializable]
[ExecuteInEditMode]
public class FXBloomTrack : FXTrack
{
	public bool additiveActive = false;
	public bool anotherAdditiveActive = false;
	public bool baseActive = true;

	public float multiplierOverride = 100.0f;
	public AnimationCurve contribution = AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 0.0f );

	public float multiplierOverride2 = 100.0f;
	public AnimationCurve contribution2 = AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 0.0f );

	public float multiplierOverride3 = 100.0f;
	public AnimationCurve contribution3 = AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 0.0f );

	public override bool UsesPrefab()
	{
		return false;
	}

	public override void Awake()
	{
		// When opened from the menu, the track follows the active render profile's bloom setting
		// and stays on if there is no profile; this runs before base.Awake.
		if( Setup.fromMenu ) {
			IsActive = true;
			if( RenderProfileManager.GetActiveProfile() != null )
				IsActive = RenderProfileManager.GetActiveProfile().postfx_bloom;
		}

		base.Awake();
	}

	public override void OnDestroy()
	{
		if( parentContainer != null )
		{
			UpdateTrack( parentContainer.fxLength );
		}

		base.OnDestroy();
	}

	public override void UpdateTrack( float time )
	{
		if( !IsActive )
			return;

		base.UpdateTrack( time );

		if( parentContainer.fxLength > 0f )
		{
			// With fxLength 2 and time 0.5 this gives 0.25, and times past the end clamp to 1.
			float normalizedTime = time / parentContainer.fxLength;

			normalizedTime = Mathf.Clamp( normalizedTime, 0f, 1f );

			if( RenderGlobals.Instance != null )
			{
				if( baseActive ) {
					RenderGlobals.Instance.BloomMixer.SetOverrideChannel( RenderGlobals.OverrideChannel.MOVE, multiplierOverride, contribution.Evaluate( normalizedTime ) );
				}

				if( additiveActive ) {
					RenderGlobals.Instance.BloomMixer.SetOverrideChannel( RenderGlobals.OverrideChannel.HIT, multiplierOverride2, contribution2.Evaluate( normalizedTime ) );
				}
				
				if( anotherAdditiveActive ) {
					RenderGlobals.Instance.BloomMixer.SetOverrideChannel( RenderGlobals.OverrideChannel.AILMENT, multiplierOverride3, contribution3.Evaluate( normalizedTime ) );
				}
			}
		}
	}
}
