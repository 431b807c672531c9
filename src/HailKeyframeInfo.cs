/*
 * Serializable data for baked keyframe clips. Each clip holds its length, its frame count and one
 * mesh per frame. HailKeyframeManager reads KeyFrameList from loaded DB prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class HailKeyframeInfo : MonoBehaviour
{
    [System.Serializable]
    public class KeyframeInfo
    {
        public string id = string.Empty;
        public float animLength;
        public int totalFrames;
        public List<FrameInfo> frameInfo = new List<FrameInfo>();
    }

    [System.Serializable]
    public class BoneInfo
    {
        public string id = string.Empty;
        public Vector3 pos = Vector3.zero;
        public Vector3 rot = Vector3.zero;
    }

    [System.Serializable]
    public class FrameInfo
    {
        public Mesh mesh;
        public List<BoneInfo> boneList = new List<BoneInfo>();
        /// <summary>
        /// Checked by HailKeyframeAnimator each tick to trigger the actor's footstep.
        /// </summary>
        public bool playFootstep;
    }

    public List<KeyframeInfo> KeyFrameList = new List<KeyframeInfo>();

}
