/*
 * Previews one FX in the editor or in play mode. Play loads the FX's assets at time 0 and starts
 * it. Stop resets it, frees its assets and clears the override mixes on RenderGlobals. Refresh
 * advances it by a time step, and an optional UI controller is told to occlude while the FX plays.
 */
using UnityEngine;

using Hail.UI;
[System.Serializable]
[ExecuteInEditMode]
public class FXPreview : MonoBehaviour {

	public FX fx;
    public bool isPlaying;
    public bool isReady;

	public AnimationClip animClip;


	public Melreno.UI.UIFXController UIFXController;

	public void OnDestroy()
	{
		if (RenderGlobals.Instance) {
			RenderGlobals.Instance.GlobalVertexLightMixer.ClearOverrideMixes();
			RenderGlobals.Instance.VignetteMixer.ClearOverrideMixes();
			RenderGlobals.Instance.BloomMixer.ClearOverrideMixes();
			RenderGlobals.Instance.DistortionMixer.ClearOverrideMixes();
		}
	}


    public void Play()
    {
        isPlaying = true;
        fx.InitializeAssets(0);
        fx.SetFXState(FXBase.FXState.PLAYING);

		if (UIFXController != null) {
			UIFXController.SetOccludingState(true);
		}
    }

    public void Stop()
    {
        isPlaying = false;
        fx.Reset();
        fx.DestroyAssets();
        fx.SetFXState(FXBase.FXState.IDLE);

		if (RenderGlobals.Instance) {
			RenderGlobals.Instance.GlobalVertexLightMixer.ClearOverrideMixes();
			RenderGlobals.Instance.VignetteMixer.ClearOverrideMixes();
			RenderGlobals.Instance.BloomMixer.ClearOverrideMixes();
			RenderGlobals.Instance.DistortionMixer.ClearOverrideMixes();
		}

		if (UIFXController != null) {
			UIFXController.SetOccludingState(false);
		}

    }


    public void Refresh(float dt)
    {
       // Nothing advances until the caller sets isReady.
       if (!this.isReady)
        return;

        if (animClip != null && this.fx.targetEntity != null)
        {

            // The clip is sampled at the FX's current time before UpdateState moves that time on,
            // so the pose matches the frame the tracks evaluate.
            animClip.SampleAnimation(this.fx.targetEntity, this.fx.CurrentTime);
        }

        if (fx != null)
        {
            fx.UpdateState(dt);
        }
       
    }
}
