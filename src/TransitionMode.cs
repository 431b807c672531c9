/*
 * Loads the Transition scene bundle and fades the UI windows out during the switch. In FadeIn it
 * starts the windows' fade-in and calls Config.OnReady when that fade finishes.
 */
using System;
using Hail;
using Hail.UI;
using BELNEZA;
using UnityEngine;
using System.Collections;

public class TransitionMode : GameMode
{
    private Config _config;

    public override IEnumerator OnLoad()
    {
        _config = Data as Config;

        var loading = true;
        AssetManager.Instance.LoadScene("Transition_Bundle/Transition", () =>
                                                                    {
                                                                        loading = false;
                                                                    });

        while (loading)
            yield return null;
    }

    public override IEnumerator OnUnload()
    {
        yield return null;
    }

    public override void OnReady()
    {
    }

    public override IEnumerator FadeOut()
    {
        var fading = true;

        WindowsManager.FadeOut(() => fading = false);

        while (fading)
        {
            yield return null;
        }
    }

    public override IEnumerator FadeIn()
    {
        // FadeIn returns after one frame without waiting for the fade, so SwitchMode moves on to
        // OnReady while the callback fires later.
        yield return null;
        WindowsManager.FadeIn(() =>
        {
            if (_config != null && _config.OnReady != null)
            {
                _config.OnReady();
                // The callback is cleared so that it runs at most once for this config.
                _config.OnReady = null;
            }
        });
    }

    public class Config
    {
        public Action OnReady;
    }
}
