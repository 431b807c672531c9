/*
 * Runs the title window. It fades in on start, optionally logs in when the fade completes, and
 * shows either a download bar or a load bar. Progress comes from static counters that other code
 * writes; every frame, Update reads the pair that matches the current mode and copies the fade
 * alpha onto the CanvasGroup. The static FadeOut and EnableDownloadMode find the live window by
 * searching the scene, so callers need no reference. Fading out stops the fade-in and then closes
 * the window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using Hail.UI;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using UnityEngine.UI;

namespace UI
{
    public class TitleScreenController : WindowController
    {
        /// <summary>
        /// When true, the end of the fade-in starts a login.
        /// </summary>
        public static bool autoLogin = false;
        public GameObject lowPerformanceDevice = null; 

        public Image downloading_overallProgress = null;
        public Image downloading_currentProgress = null;
        public GameObject DownloadProgress = null;
        public UnityEngine.UI.Text DownloadProgressText = null;
        /// <summary>
        /// Defaults to 1, so before any count is set the ratio in Update is 0/1 = 0 rather than a
        /// division by zero.
        /// </summary>
        public static int totalDownloadCount = 1;
        public static int currentdownloadCount = 0;
        /// <summary>
        /// Fraction from 0 to 1 of the file currently downloading, used directly as a fill amount.
        /// </summary>
        public static float currentfiledownload_progress = 0;
        public Image loading_currentProgress = null;
        public GameObject LoadingProgress = null;
        public UnityEngine.UI.Text LoadingProgressText = null;
        public static int totalLoadCount = 1;
        public static int currentLoadCount = 0;
        CanvasGroup cg = null;
        /// <summary>
        /// The fade level that both coroutines change and Update applies.
        /// </summary>
        float alpha = 0;
        Coroutine fadeInRoutine = null;

        public enum ProgressBarMode
        {
            DOWNLOADING,
            LOADING
        }

        float currentTime = 0;


        private ProgressBarMode currentProgressMode = ProgressBarMode.DOWNLOADING;

        public static void FadeOut(Action cb = null)
        {
            // Searches the scene for the window; if none is found, the callback runs immediately.
            var ts = FindObjectOfType<TitleScreenController>();
            if (ts)
            {
                ts.StartFadeOut(cb);
            }
            else if (cb != null)
            {
                cb();
            }
        }

        public void StartFadeOut(Action cb)
        {
            // Stops the fade-in so it cannot keep raising alpha while the fade-out lowers it.
            if (fadeInRoutine != null)
                StopCoroutine(fadeInRoutine);
            StartCoroutine(_fadeOut(cb));
        }

        IEnumerator _fadeIn(Action cb = null)
        {
            while (alpha < 1.0f)
            {
                // At 3 per second a fade from 0 to 1 takes about a third of a second; the clamp
                // afterwards removes the overshoot of the last step.
                alpha += Time.deltaTime * 3;
                yield return null;
            }
            alpha = 1.0f;
            if (cb != null)
                cb();
        }

        IEnumerator _fadeOut(Action cb = null)
        {
            while (alpha > 0.0f)
            {
                alpha -= Time.deltaTime * 3;
                yield return null;
            }
            alpha = 0.0f;
            if (cb != null)
                cb();
            // The window closes after the callback has run, whether or not a callback was given.
            Close();
        }

        public static void EnableDownloadMode(bool download)
        {
            TitleScreenController tscontroller = FindObjectOfType<TitleScreenController>();
            if (tscontroller != null)
            {
                if (download)
                {
                    tscontroller.SetTitleMode(ProgressBarMode.DOWNLOADING);
                }
                else
                {
                    tscontroller.SetTitleMode(ProgressBarMode.LOADING);
                }
            }
        }

        public void SetTitleMode(ProgressBarMode pm)
        {
            currentProgressMode = pm;
            switch (currentProgressMode)
            {
                case ProgressBarMode.DOWNLOADING:
                    DownloadProgress.SetActive(true);
                    LoadingProgress.SetActive(false);
                    break;

                case ProgressBarMode.LOADING:
                    // Entering load mode resets the load count, so the bar starts empty.
                    currentLoadCount = 0;
                    DownloadProgress.SetActive(false);
                    LoadingProgress.SetActive(true);
                    break;

            }
        }

        public void Update()
        {
            switch (currentProgressMode)
            {
                case ProgressBarMode.DOWNLOADING:
                    {
                        // With 3 of 12 files done, the overall bar is a quarter full and the text
                        // shows 3/12.
                        float perc = (float)currentdownloadCount / totalDownloadCount;
                        if (downloading_overallProgress != null)
                        {
                            downloading_overallProgress.fillAmount = perc;
                            DownloadProgressText.text = string.Format("UPDATING CHAOS BATTLE LEAGUE ( {0}/{1} )", currentdownloadCount, totalDownloadCount);
                        }
                        if (downloading_currentProgress != null)
                        {
                            downloading_currentProgress.fillAmount = currentfiledownload_progress;
                        }
                    }
                    break;

                case ProgressBarMode.LOADING:
                    {
                        if (loading_currentProgress != null)
                        {
                            float perc = (float)currentLoadCount / totalLoadCount;
                            loading_currentProgress.fillAmount = perc;
                            // The percent is truncated: 2 of 3 loads gives 0.666, shown as 66%.
                            LoadingProgressText.text = string.Format("LOADING {0}%", (int)(perc * 100.0f));
                        }
                    }
                    break;

            }

            if (cg == null)
            {
                // The CanvasGroup is fetched here lazily and retried each frame until it is found.
                cg = GetComponent<CanvasGroup>();
            }

            if (cg)
            {
                cg.alpha = alpha;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Refresh also starts the fade-in, so the window fades in when it first opens.
            Refresh();
        }

        public void ShowLowPerformance()
        {
            if (lowPerformanceDevice)
            {
                lowPerformanceDevice.SetActive(true);
            }
        }

        public override void Refresh()
        {
            // Music and ambience are stopped only when an audio manager exists.
            if (AudioManager.Instance)
            {
                AudioManager.Instance.StopMusic();
                AudioManager.Instance.StopAmbience();
            }
            base.Refresh();
            // The handle is kept so StartFadeOut can stop this fade-in.
            fadeInRoutine = StartCoroutine(_fadeIn(() =>
            {
                if (autoLogin)
                {
                    LoginManager.Instance.Login();
                }
            }));
        }
    }
}
