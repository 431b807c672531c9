/*
 * Prefab track for SmoothTrail effects that controls trail emission around the base track's
 * lifecycle. After Initialize places a new instance, its trail is cleared through CheapClear.
 * Reset, Stop and ClearPrefab turn emission off, the last one before the instance is released or
 * destroyed. From the menu, the track is disabled when the render profile's trail setting contains
 * "Low".
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;
[System.Serializable]
[ExecuteInEditMode]
public class FXTrailTrack : FXTrack {

	public FXTrailTrack() : base()
	{

	}

    public override void Awake()
    {
        // Without an active profile the track stays on. base.Awake runs on both paths so the
        // container is always looked up.
        if (Setup.fromMenu)
        {
            IsActive = true;
            if (RenderProfileManager.GetActiveProfile() != null)
            {
                IsActive = !RenderProfileManager.GetActiveProfile().fx_trails.Contains("Low");
            }
           
            base.Awake();
            return;
        }
        base.Awake();
    }
    public override void Initialize()
    {
        base.Initialize();

        if (PrefabInstance)
        {
            SmoothTrail p = PrefabInstance.GetComponent<SmoothTrail>();
            if (p)
            {
                p.CheapClear(PrefabInstance.transform);
            }
        }
    }
	public override void Reset()
	{
		base.Reset ();

		if (PrefabInstance)
		{
			SmoothTrail p = PrefabInstance.GetComponent<SmoothTrail>();
			if (p)
			{
				p.Emit = false;
			}
		}
	}

	public  override void ClearPrefab()
	{
		// Emission is switched off before the base releases or destroys the instance.
		if (PrefabInstance)
		{
			SmoothTrail p = PrefabInstance.GetComponent<SmoothTrail>();
			if (p != null)
			{
				p.Emit = false;
			}
		}

		base.ClearPrefab();
	}

    public override void Stop()
    {
        if (PrefabInstance)
        {
            SmoothTrail p =PrefabInstance.GetComponent<SmoothTrail>();
            if (p)
            {
                p.Emit = false;
            }
        }
    }
}
