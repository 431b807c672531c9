/*
 * Drives a loading screen window from opening, through step progress, to closing. FadeIn records
 * how many steps to expect and opens the screen. Each Progress call advances a static counter,
 * which is turned into a fraction for the screen's bar. FadeOut fades the screen and closes it.
 * The most recent Awake sets the static instance, so other code reaches the manager through
 * Instance. Callbacks run only after the screen's own fade has finished.
 */
using BELNEZA.Keystone;
using Hail.UI;
using BELNEZA.Keystone.Services;
using System;
using System.Collections;
using UnityEngine;

public class LoadingScreenManager : MonoBehaviour {
    static LoadingScreenManager _instance = null;
    private Action fadeIn;
    private Action fadeOut;
    private UI.LoadingScreenController ls = null;

    public static LoadingScreenManager Instance
    {
        get { return _instance; }
    }
    /// <summary>
    /// Static, so every caller shares one count: FadeIn sets the total and resets the current
    /// count, and Progress advances it.
    /// </summary>
    public static int totalCount;
    public static int currentCount;

    void Awake()
    {
        _instance = this;
    }

    public void UpdateProgress(float pct)
    {
        if(ls != null && totalCount > 0)
            ls.RefreshProgress(pct);
    }

    public void Progress()
    { 
        currentCount++;
        // Clamped so extra Progress calls never push the bar past full; with a total of 4, a fifth
        // call still shows 4/4 = 1.0.
        if (currentCount >= totalCount)
        {
            currentCount = totalCount;
        }

        if(totalCount > 0)
            UpdateProgress((float)currentCount / totalCount);
    }

    public void FadeIn(int count, Action cb = null)
    {
        totalCount = count;
        currentCount = 0;
        UpdateProgress(0);
        fadeIn = cb;
        StartCoroutine(FadeInLoadScreen());
    }

    public void FadeOut(Action cb = null)
    {
        fadeOut = cb;
        StartCoroutine(FadeOutLoadScreen());
    }

    IEnumerator FadeInLoadScreen()
    {
        bool setupLoad = true;
        ls = WindowsManager.Open<UI.LoadingScreenController>("Hail/0.0_Global/LoadingScreen", UILayer.LOADING);
        ls.Init(() => 
        {
            setupLoad = false;
        });
        // Waits until the screen's Init callback fires, which happens once its fade-in reaches
        // full opacity.
        while (setupLoad)
            yield return null;
        if(fadeIn != null)
            fadeIn();
    }

    IEnumerator FadeOutLoadScreen()
    {
        bool fading = true;
        // This is Unity's object truth test, so a destroyed screen counts as absent.
        if(ls)
            ls.Kill(() => 
        {
            fading = false;
        });
        
        else
        {
            // With no screen open, the callback still runs at once so the caller is not left
            // waiting.
            if (fadeOut != null)
                fadeOut();
            yield break;
        }
        while (fading)
            yield return null;
        if(fadeOut != null)
            fadeOut();
    }
}
