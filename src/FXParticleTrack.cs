/*
 * Manages a particle prefab instance and where it points. FinalizeTransformInfo copies the target
 * choice into the transform info and, when the container is a Move, SetParticleTarget aims it at
 * an object named target on the first hit target. Initialize restores emission and looping on a
 * pooled instance from its source prefab. Stop and Reset halt the systems, with Stop honouring
 * stopOnExit and clear.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXParticleTrack : FXTrack
{
    public FXTransform.TransformTarget targetEnum;
    public Transform targetTransform;

    public bool autoScale;
    public float scaleOffset;

    public bool clear;

    /// <summary>
    /// When false, Stop still halts particles if the container's type is exactly FX.
    /// </summary>
    public bool stopOnExit = true;

    public void SetTargetTransform(Transform t)
    {
        switch (targetEnum)
        {
            // Only the TARGET choice passes the transform and scaling settings on; any other enum
            // value leaves the instance untouched.
            case FXTransform.TransformTarget.TARGET:
                if(PrefabInstance != null)
                {
                    FXParticleTransform p = PrefabInstance.GetComponent<FXParticleTransform>();
                    p.transformInfo.targetTransform = t;
                    p.transformInfo.autoScale = autoScale;
                    p.transformInfo.scaleOffset = scaleOffset;
                }
                break;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        if (FXManager.usePooling)
        {
            ParticleSystem[] p = null;
            // Source particle arrays are cached in the pool manager by prefab name, so each name
            // is scanned once. Two prefabs with the same name share one entry.
            string s = SrcPrefab.name;
            if (!FXPoolManager.Instance.m_SrcComponents.ContainsKey(s))
            {
                p = SrcPrefab.GetComponentsInChildren<ParticleSystem>(true);
                FXPoolManager.Instance.m_SrcComponents.Add(SrcPrefab.name, p);
            }
            else
                p = FXPoolManager.Instance.m_SrcComponents[s] as ParticleSystem[];

            if (p != null)
            {
                // Settings are matched by index, so the instance's systems must come back in the
                // same order as the source's. Indexes beyond either array, and null entries, are
                // skipped.
                ParticleSystem[] z = PrefabInstance.GetComponentsInChildren<ParticleSystem>(true);
                for (int i = 0; i < p.Length; i++)
                {
                    if (i < z.Length && p[i] != null && z[i] != null)
                    {
                        // Stop turns emission and looping off, so copying the source values lets a
                        // pooled instance play with the prefab's settings again.
                        z[i].enableEmission = p[i].enableEmission;
                        z[i].loop = p[i].loop;
                    }
                }
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        if(PrefabInstance)
        {
            ParticleSystem p = PrefabInstance.GetComponent<ParticleSystem>();
            if(p)
            {
                // Stops and clears the root system together with its children.
                p.Stop(true);
                p.Clear(true);
            }
        }
    }

    public override FXTransform.FXTransformInfo FinalizeTransformInfo(FXTransform.FXTransformInfo info)
    {
        info.targetEnum = targetEnum;

        Move m = parentContainer as Move;

        if (m != null)
        {
            SetParticleTarget(info);
        }

        return info;
    }

    public void SetParticleTarget(FXTransform.FXTransformInfo info)
    {
        Move m = (Move)parentContainer;
        if (m == null)
            return;
        List<FXHitData> hitTargets = new List<FXHitData>();
        // Outside the menu path the list stays empty, so only autoScale and scaleOffset are
        // written. On the menu path, an out-of-range ProjectileIndex returns without touching info
        // at all.
        if (Setup.fromMenu)
        {
            var pindex = parentContainer.ProjectileIndex;
            if (pindex >= 0 && pindex < m.targetList.Count)
            {
                hitTargets.Add(m.targetList[parentContainer.ProjectileIndex]);
            } else
            {
                return;
            }
        }
        if(hitTargets.Count > 0)
        { 
            GameObject target = null;
            Transform targetTransform = hitTargets[0].target.transform;
            // Looks for an object called target on the first hit target. If none is found, info
            // keeps its existing targetTransform.
            target = BELNEZA.Keystone.Utils.FindGameObject("target", hitTargets[0].target, false, true);
            if (target != null)
            {
                info.targetTransform = target.transform;
            }
        }
        info.autoScale = autoScale;
        info.scaleOffset = scaleOffset;
    }

    public override void Stop()
    {
        if (PrefabInstance)
        {
            ParticleSystem p = PrefabInstance.GetComponent<ParticleSystem>();
            // A prefab without a ParticleSystem on its root is left running.
            if (p == null)
                return;

            // The returned array includes the root system, so the loop stops it a second time.
            // With clear set, particles already emitted are wiped as well.
            ParticleSystem[] ps = PrefabInstance.GetComponentsInChildren<ParticleSystem>();
            if ((parentContainer && (parentContainer.GetType() == typeof (FX))) || stopOnExit)
            {
                p.loop = false;
                p.enableEmission = false;
                p.Stop(true);
                if (clear)
                    p.Clear(true);
                for (int i = 0; i < ps.Length; i++)
                {
                    ps[i].loop = false;
                    ps[i].enableEmission = false;
                    ps[i].Stop(true);
                    if (clear)
                        ps[i].Clear(true);
                }
            }
        }
    }
}
