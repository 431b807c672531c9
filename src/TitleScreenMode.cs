/*
 * Opens the title screen window on the loading layer. Refresh updates that window, or reloads the
 * whole mode when the window is missing. FadeOut performs no fade and only marks resolution
 * changes as allowed.
 */
using Hail.UI;
using UI;
using UnityEngine;
using System.Collections;

public class TitleScreenMode : GameMode
{ 
	private GameObject titleScreen;

	public override IEnumerator OnLoad()
	{
		titleScreen = WindowsManager.Open("Hail/0.0_Global/TitleScreen", UILayer.LOADING, false);
		yield return null; 
	}

	public void Refresh()
	{
		if (titleScreen != null)
		{
			titleScreen.GetComponent<TitleScreenController>().Refresh();
		}
		else
		{
			// forceLoad is true so that SetMode does not ignore a request for the mode that is
			// already current.
			GameModeManager.Instance.SetMode(GameModeManager.GameModeType.TitleScreenMode, null, null, true);
		}
	}

	public override IEnumerator OnUnload()
	{
		yield return null;
	}

	public override IEnumerator FadeIn()
	{
	    var fading = true;

        WindowsManager.FadeIn(() => fading = false);

        while (fading)
        {
            yield return null;
        }
	}

    public override IEnumerator FadeOut()
    {
        if (ResolutionManager.Instance != null)
            ResolutionManager.Instance.SafeToChangeResolution = true;

        yield return null;
    }

	public override void OnReady()
	{
		// SwitchMode resets the sleep timeout to the system setting just before OnReady, so this
		// call keeps the title screen awake.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
