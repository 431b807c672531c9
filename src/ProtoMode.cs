/*
 * A mode that loads the MainMenu scene bundle and stops music and ambience once it has loaded. It
 * opens HailScreen when ready and closes its hub window on unload. Fading in and out is skipped
 * when Config.UseFader is false.
 */
using Hail;
using Hail.UI;
using BELNEZA;
using UnityEngine;
using System.Collections;

public class ProtoMode : GameMode
{
	public Config _config;

	private GameObject hub;

	public override IEnumerator OnLoad()
	{
		_config = Data as Config;

		// The flag is cleared by the load callback, and the loop polls it once per frame.
		var loading = true;
        AssetManager.Instance.LoadScene("MainMenu_Bundle/MainMenu", () =>
                                                                    {
                                                                        AudioManager.Instance.StopMusic();
                                                                        AudioManager.Instance.StopAmbience();
                                                                        loading = false;
                                                                    });

        while(loading)
            yield return null;
	}

	public override IEnumerator OnUnload()
	{
		if (hub)
		{
			hub.GetComponent<global::BELNEZA.Keystone.UI.WindowController>().Close();
		}
		
		yield return null;
	}
	
	public override IEnumerator FadeIn()
	{ 
		// SwitchMode calls FadeOut before OnLoad, so _config may still be unset here. Data must be
		// a ProtoMode.Config for UseFader to be read.
		if(_config == null)
		{
			_config = Data as Config;
		}
		if(!_config.UseFader)
		{
			yield return null;
			yield break;
		}

		var fading = true;

		WindowsManager.FadeIn(() => fading = false);

		while (fading)
		{
			yield return null;
		}
	}

	public override IEnumerator FadeOut()
	{ 
		if(_config == null)
		{
			_config = Data as Config;
		}
		if(!_config.UseFader)
		{
			yield return null;
			yield break;
		}

		var fading = true;

		WindowsManager.FadeOut(() => fading = false);

		while (fading)
		{
			yield return null;
		}
	}

	public override void OnReady()
	{
		HailScreen.Open();
	}

	public class Config
	{
		public string WindowToLoad = string.Empty;
		public bool UseFader = true;
	}
}
