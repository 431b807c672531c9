/*
 * Turns Unity's animator transform-hierarchy optimization on or off for its GameObject, keeping
 * the bones named in unoptimizedBones exposed while optimized. Start copies that serialized list
 * into a name-to-transform dictionary. FindCachedBone reads another object's dictionary before
 * falling back to a hierarchy search. The serialized useOptimizations flag takes effect only
 * through EnableOptimizations, not in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BELNEZA.Keystone;

[Serializable]
public class HailAnimatorOptimizer : MonoBehaviour
{
    #region Classes
    [Serializable]
    public class BoneInfo
    {
        public Transform boneTransform;
        public string boneName = string.Empty;

        public BoneInfo(string id, Transform t)
        {
            boneName = id;
            boneTransform = t;
        }
    }

    #endregion

    #region Variables

    [SerializeField]
    private bool useOptimizations = false;

    public List<BoneInfo> unoptimizedBones = new List<BoneInfo>();
    [NonSerialized]
    public Dictionary<string, Transform> boneList = new Dictionary<string, Transform>();

    #endregion

    #region Getters
    public bool UseOptimizations { get { return useOptimizations; } }
    #endregion

    #region Functions

    void Start()
    {
        boneList.Clear();
        for (int i = 0; i < unoptimizedBones.Count; ++i)
        {
            // Dictionary.Add throws when two entries share a bone name, so every name in
            // unoptimizedBones must be unique.
            boneList.Add(unoptimizedBones[i].boneName, unoptimizedBones[i].boneTransform);
        }
    }

    private GameObject FindCachedBone(string bone, GameObject g)
    {
        HailAnimatorOptimizer other = g.GetComponent<HailAnimatorOptimizer>();

        // The cache is used only when g has its own optimizer, and the lookup reads that
        // component's boneList.
        if ((other != null) && other.boneList.ContainsKey(bone))
        {
            // A cached entry whose transform is null returns null directly, without falling back
            // to the hierarchy search.
            if (other.boneList[bone] == null)
                return null;

            return other.boneList[bone].gameObject;
        }

        return Utils.FindGameObject(bone, g, false, false);
    }

    public void EnableOptimizations(bool enable)
    {
        useOptimizations = enable;
        if (useOptimizations)
            Optimize();
        else
            Deoptimize();
    }

    private string[] GetBoneList()
    {
        List<string> list = new List<string>();

        for (int i = 0; i < unoptimizedBones.Count; ++i)
        {
            list.Add(unoptimizedBones[i].boneName);
        }

        return list.ToArray();
    }

    void Optimize()
    {
        // Restoring the full hierarchy first means every Optimize call starts from the unoptimized
        // state, so the exposed bones match the current unoptimizedBones list.
        Deoptimize();
        UnityEngine.AnimatorUtility.OptimizeTransformHierarchy(this.gameObject,  GetBoneList());
    }

    void Deoptimize()
    {
        UnityEngine.AnimatorUtility.DeoptimizeTransformHierarchy(this.gameObject);
    }

    #endregion
}
