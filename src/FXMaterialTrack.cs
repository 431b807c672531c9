/*
 * Blends a material override onto the target entity's renderers. Initialize registers this track
 * with a MaterialOverrideMixer on each qualifying renderer and keeps those mixers in a list.
 * UpdateTrack sends each mixer the curve-sampled mix and the normalized time. ClearPrefab or
 * OnDisable unregisters the track, passing fadeOutTime to each mixer. Updates only drive mixers
 * collected by the last Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXMaterialTrack : FXTrack
{
    public MaterialProperties propertyList = new MaterialProperties();
    public AnimationCurve overrideMix = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public float fadeOutTime;
    /// <summary>
    /// Holds the mixers this track registered with. It is cleared at the start of each Initialize,
    /// not by UnRegisterMixers.
    /// </summary>
    List<MaterialOverrideMixer> mixerList = new List<MaterialOverrideMixer>();

    public override bool UsesPrefab()
    {
        return false;
    }

    public override void ClearPrefab()
    {
        base.ClearPrefab();
        UnRegisterMixers();
    }

    /// <summary>
    /// Add material mixer to all non-particle renderers of the target entity
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        mixerList.Clear();
        if (parentContainer == null)
        {
            return;
        }
        if (parentContainer.targetEntity == null)
        {
            return;
        }
        var renderer = parentContainer.targetEntity.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderer.Length; i++)
        {
            // Renderers on objects that carry a ParticleSystem, or of the legacy ParticleRenderer
            // type, are left alone.
            var isParticle = renderer[i].gameObject.GetComponent<ParticleSystem>();
            if(isParticle!= null)
                continue;
            if(renderer[i].GetType() == typeof(ParticleRenderer))
                continue;

            var mixer = renderer[i].gameObject.GetComponent<MaterialOverrideMixer>();
            // Reuses a mixer already on the object, adding one only when it is absent.
            if (mixer == null)
                mixer = renderer[i].gameObject.AddComponent<MaterialOverrideMixer>();
            mixer.RegisterNewOverride(this, propertyList);

            mixerList.Add(mixer);
        }
        // Applies the start-of-effect mix right away instead of waiting for the first update.
        UpdateTrack(0f);
    }

    public void OnDisable()
    {
        UnRegisterMixers();
    }

    public void UnRegisterMixers()
    {
        for (int i = 0; i < mixerList.Count; i++)
        {
            // Destroyed mixers compare equal to null in Unity and are skipped.
            if (mixerList[i] == null)
                continue;
            mixerList[i].UnregisterOverride(this, propertyList, fadeOutTime);
        }
    }

    public override void UpdateTrack(float time)
    {
        if (!IsActive)
            return;
        base.UpdateTrack(time);
        if (parentContainer == null || parentContainer.targetEntity == null)
        {
            return;
        }
        if (RenderGlobals.Instance && parentContainer.fxLength > 0)
        {
            var t = time / parentContainer.fxLength;
            t = Mathf.Clamp(t, 0, 1);
            if (mixerList != null)
                for (int i = 0; i < mixerList.Count; i++)
                {
                    // The mixer is told which override to set by passing this track as the key.
                    mixerList[i].SetOverrideMixAndNormalizedTime(this, overrideMix.Evaluate(t), t);
                }
        }
    }
}
