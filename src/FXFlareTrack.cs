/*
 * Animates a lens flare prefab over the effect. Initialize spawns the prefab at the track's
 * transform, either from the pool or by instantiating it, then caches its ProFlare component and
 * disables it. Each update writes scale, brightness and tint sampled at normalized time. Awake can
 * gate the track on the profile's flare setting, and Stop, Reset and ClearPrefab all disable the
 * cached flare.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXFlareTrack : FXTrack
{
    /// <summary>
    /// Not serialized, so after a reload it is null until Initialize or UpdateTrack looks it up
    /// again.
    /// </summary>
    [System.NonSerialized]
    private ProFlare currentFlare;
    public AnimationCurve scaleContribution = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public AnimationCurve brightnessContribution = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public Gradient tintGradient = new Gradient();

    public override void Awake()
    {
        if (Setup.fromMenu)
        {
            IsActive = true;
            if (RenderProfileManager.GetActiveProfile() != null)
                IsActive = RenderProfileManager.GetActiveProfile().fx_flare;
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
        if (currentFlare)
            currentFlare.enabled = false;
    }

    public override void Initialize()
    {
        ClearPrefab();
        // A new instance is only created when none exists after ClearPrefab, using the pool when
        // FXManager.usePooling is set.
        if (SrcPrefab != null && PrefabInstance == null)
        {
            if (FXManager.usePooling)
            {
                PrefabInstance = FXPoolManager.Instance.Get(SrcPrefab, parentContainer.name);
                PrefabInstance.transform.position = transform.position;
                PrefabInstance.transform.rotation = transform.rotation;
            }
            else
            {
                PrefabInstance = Instantiate(SrcPrefab, transform.position, transform.rotation);
            }
        }
        // The cache is refreshed when it is empty or belongs to a different object than the
        // current instance.
        if (currentFlare == null || currentFlare.gameObject != PrefabInstance)
            currentFlare = PrefabInstance.GetComponent<ProFlare>();

        currentFlare.enabled = false;
    }

    public override void ClearPrefab()
    {
        if (PrefabInstance && currentFlare)
            currentFlare.enabled = false;
        base.ClearPrefab();
    }

    public override void UpdateTrack(float time)
    {
        if (!IsActive)
            return;
        if (PrefabInstance == null)
        {
            return;
        }
        base.UpdateTrack(time);

        if (parentContainer.fxLength > 0)
        {
            var t = time/parentContainer.fxLength;
            t = Mathf.Clamp(t, 0, 1);
            if (RenderGlobals.Instance != null)
            {
                if (currentFlare == null)
                    currentFlare = PrefabInstance.GetComponent<ProFlare>();
                // Example: time 0.5 with fxLength 2 gives t = 0.25, so all three curves and the
                // gradient are read at 0.25.
                currentFlare.GlobalScale = scaleContribution.Evaluate(t);
                currentFlare.GlobalBrightness = brightnessContribution.Evaluate(t);
                currentFlare.GlobalTintColor = tintGradient.Evaluate(t);
                // Tint alpha is overwritten with the brightness, so the gradient's own alpha is
                // ignored. A brightness of 0.3 gives a tint alpha of 0.3.
                currentFlare.GlobalTintColor.a = currentFlare.GlobalBrightness;
            }
        }
    }
}
