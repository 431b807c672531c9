/*
 * Editor-time driver for previewing one Move. Play initializes the move's assets and sets it
 * playing, Refresh advances it by dt once isReady is set, and Stop tears the assets down and
 * returns the move to idle. Stop and OnDestroy both clear the override mixes on the four
 * RenderGlobals mixers, so preview lighting and post effects do not linger. Destroying the preview
 * also destroys the move's GameObject immediately.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FXMovePreview : MonoBehaviour
{
    public enum PreviewTarget
    {
        SINGLE,
        ALL
    }
    public Move move;
    public PreviewTarget previewTarget;
    public bool isPlaying;
    public bool isReady;
    public void OnDestroy()
    {
        if (RenderGlobals.Instance)
        {
            RenderGlobals.Instance.GlobalVertexLightMixer.ClearOverrideMixes();
            RenderGlobals.Instance.VignetteMixer.ClearOverrideMixes();
            RenderGlobals.Instance.BloomMixer.ClearOverrideMixes();
            RenderGlobals.Instance.DistortionMixer.ClearOverrideMixes();
        }
        if (move != null)
        {
            DestroyImmediate(move.gameObject);
        }
    }
    /// <summary>
    /// Assumes move is assigned; unlike Refresh it does not check for null.
    /// </summary>
    public void Play()
    {
        isPlaying = true;
        move.InitializeAssets();
        move.SetFXState(FXBase.FXState.PLAYING);

    }

    public void Stop()
    {
        isPlaying = false;
        move.Stop();
        move.DestroyAssets();
        move.SetFXState(FXBase.FXState.IDLE);
        if (RenderGlobals.Instance)
        {
            RenderGlobals.Instance.GlobalVertexLightMixer.ClearOverrideMixes();
            RenderGlobals.Instance.VignetteMixer.ClearOverrideMixes();
            RenderGlobals.Instance.BloomMixer.ClearOverrideMixes();
            RenderGlobals.Instance.DistortionMixer.ClearOverrideMixes();
        }
    }
    /// <summary>
    /// isReady gates updates separately from isPlaying; Refresh does not read isPlaying.
    /// </summary>
    public void Refresh(float dt)
    {
        if (!isReady)
            return;
        if (move != null)
        {
            move.UpdateState(dt);
        }
    }

}
