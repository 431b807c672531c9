/*
 * Plays baked mesh-swap animations for a character, stepped by HailTickManager ticks rather than
 * Update. Initialize strips "unit_" from the id, fetches the idle, run and attack clips from
 * HailKeyframeManager.KeyframeDB, registers UpdateTicks and starts IDLE; a missing key makes the
 * dictionary lookup throw. Each tick shows one frame's mesh, then derives the next frame from
 * elapsed time and wraps at the clip's end.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELNEZA;
using UnityEngine;

[System.Serializable]
public class HailKeyframeAnimator : MonoBehaviour
{

    private bool isRunning = false;
    private int currentFrame = 0;
    private float currentTime = 0;

    /// <summary>
    /// The values double as indices into animInfo, so their order must match the Add calls in
    /// Initialize.
    /// </summary>
    public enum KeyframeState
    {
        IDLE,
        RUN,
        ATTACK,
        UNKNOWN
    }

    private bool init = false;

    /// <summary>
    /// Starts as UNKNOWN so that the first PlayState(IDLE) is not ignored as a repeat.
    /// </summary>
    private KeyframeState currentKeyframeState = KeyframeState.UNKNOWN;

    private List<HailKeyframeInfo.KeyframeInfo> animInfo = new List<HailKeyframeInfo.KeyframeInfo>();
    private MeshFilter mf;

    private HailActor actor;
    
    void Start()
    {
        mf = GetComponent<MeshFilter>();
        actor = GetComponent<HailActor>();
        if(!Setup.fromMenu)
        {
            GameObject g = new GameObject();
            g.AddComponent<HailKeyframeManager>();
        }
    }

    public void OnDestroy()
    {
        HailTickManager.Instance.UnregisterTickUpdate(UpdateTicks);
    }

    public void Initialize(string id)
    {
        if (init)
        { return; }

        init = true;


        string unit = id.Replace("unit_", string.Empty);

        HailKeyframeInfo.KeyframeInfo idle = HailKeyframeManager.Instance.KeyframeDB["an_chr_" + unit + "_idle"];
        HailKeyframeInfo.KeyframeInfo run = HailKeyframeManager.Instance.KeyframeDB["an_chr_" + unit + "_run"];
        HailKeyframeInfo.KeyframeInfo attack = HailKeyframeManager.Instance.KeyframeDB["an_chr_" + unit + "_attack"];
        animInfo.Add(idle);//[0] idle
        animInfo.Add(run);//[1] run
        animInfo.Add(attack);//[2] attack

        HailTickManager.Instance.RegisterTickUpdate(UpdateTicks);
        PlayState(KeyframeState.IDLE);

    }

    public void PlayState(KeyframeState ks)
    {
        // Asking for the state already playing does not restart it, so a looping clip keeps its
        // time.
        if (ks == currentKeyframeState)
        { return; }

        currentTime = 0;
        currentKeyframeState = ks;

        isRunning = true;
    }

    public void Stop()
    {
        isRunning = false;
    }

    void UpdateTicks(float dt)
    {
        if (!isRunning || animInfo.Count <= 0)
        { return; }

        if (mf == null)
        { return; }

        HailKeyframeInfo.KeyframeInfo keyframeInfo = animInfo[(int)currentKeyframeState];
        // Guards against an index left over from a longer clip after a state change.
        if (currentFrame >= keyframeInfo.frameInfo.Count)
        {
            currentFrame = 0;
        }

        mf.sharedMesh = keyframeInfo.frameInfo[currentFrame].mesh;
        // The frame follows elapsed time: with animLength 1 and totalFrames 30, a currentTime of
        // 0.5 gives frame 15. The mesh set above is the one chosen on the previous tick.
        currentFrame = Mathf.RoundToInt((currentTime / keyframeInfo.animLength) * keyframeInfo.totalFrames);

        currentTime += dt;

        if (currentFrame >= keyframeInfo.totalFrames)
        {
            currentFrame = 0;
            currentTime = 0;
        }

        if (keyframeInfo.frameInfo[currentFrame].playFootstep && actor)
        {
            actor.Playfootstep();
        }
    }
}
