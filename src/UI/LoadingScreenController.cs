/*
 * Fades a loading window's CanvasGroup in and out and shows a fill bar with a whole-percent label.
 * Init starts the fade-in, and Kill stops it and starts the fade-out. Both coroutines change
 * alpha, and Update copies it to the CanvasGroup each frame. The callback given to the latest call
 * runs when its fade ends.
 */
using UnityEngine;
using System.Collections;
using BELNEZA.Keystone;
using TMPro;
using Hail.UI;
using BELNEZA.Keystone.Services;
using System;
using UnityEngine.UI;

namespace UI
{
    public class LoadingScreenController : WindowController
    {
        public TextMeshProUGUI LoadingText = null;
        public Image overallProgress = null;
        CanvasGroup cv = null;
        Action callback;
        float alpha;
        Coroutine fadeIn;

        protected override void Awake()
        {
            cv = GetComponent<CanvasGroup>();
            if(cv != null)
                cv.alpha = 0;
        }

        public void Update()
        {
            if(cv != null)
            {
                cv.alpha = alpha;
            }
        }

        public void RefreshProgress(float p)
        {
            if(overallProgress != null)
            {
                overallProgress.fillAmount = p;
            }
            if (LoadingText != null)
            {
                // The percent is truncated, so 0.999 shows as 99 %.
                LoadingText.text = string.Format("{0} %", (int)(p * 100));
            }
        }

        public void Init(Action cb)
        {
            cv = GetComponent<CanvasGroup>();
            callback = cb;
            RefreshProgress(0);
            fadeIn = StartCoroutine(FadeIn());
        }

        public void Kill(Action cb)
        { 
            callback = cb;
            // Stopping the fade-in first keeps two coroutines from moving alpha in opposite
            // directions; the fade-out then starts from whatever alpha was reached.
            if (fadeIn != null)
                StopCoroutine(fadeIn);
            fadeIn = null;
            StartCoroutine(FadeOut());
        }

        IEnumerator FadeIn()
        {
            while(alpha < 1.0f)
            {
                // At 3 per second a full fade takes about a third of a second; the last step can
                // overshoot 1, which is why it is clamped afterwards.
                alpha += Time.deltaTime * 3;
                yield return null;
            }
            alpha = 1.0f;
            if (callback != null)
                callback();
        }

        IEnumerator FadeOut()
        {
            while (alpha > 0.0f)
            {
                // The same rate downwards, clamped to 0 after the loop for the same reason.
                alpha -= Time.deltaTime * 3;
                yield return null;
            }
            alpha = 0.0f;
            if (callback != null)
            {
                callback();
                Close();
            }
        }
    }
}
