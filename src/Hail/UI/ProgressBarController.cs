/*
 * Drives a bar by scaling its x axis to a 0 to 1 progress and animates that scale over time. One
 * mode moves only the bar. The other also counts an "n/max" label up to a target that may pass
 * max. While a routine runs, _isPlaying is true, and every change to the label text plays a sound
 * from the audio bank. Skip makes the running loop jump to its last frame, then calls onComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    public class ProgressBarController : MonoBehaviour, ISkippable
    {
        [SerializeField]
        private Transform Bar;
        [SerializeField]
        private TMPro.TextMeshProUGUI TextMesh;
        [SerializeField]
        private float AnimationTime = 1f;
        /// <summary>
        /// The sound is enabled in Start only if this id is non-empty, so changing it after Start
        /// has no effect on availability.
        /// </summary>
        public string audioBankId = "ui_progress";
        private bool audioBankAvailable;

        private bool _isPlaying;
        private bool _skip;

        public string Text
        {
            set
            {
                if (TextMesh != null)
                {
                    // Plays a sound only while an animation runs and only when the text actually
                    // changes. A counting animation therefore plays one sound per new number, not
                    // one per frame.
                    if (_isPlaying && audioBankAvailable)
                    {
                        if (TextMesh.text != value)
                        {
                            AudioManager.Instance.PlayFromAudioBank(audioBankId);
                        }
                    }
                    TextMesh.text = value;
                }
            }
        }

        public void Start()
        {
            if(!string.IsNullOrEmpty(audioBankId))
            {
                audioBankAvailable = true;
            }
        }

        /// <summary>
        /// Progress is clamped, so 1.3 scales the bar to 1. An empty text leaves the label
        /// unchanged, which is why Set(x) alone moves only the bar.
        /// </summary>
        public void Set(float progress, string text = "")
        {
            Vector3 scale = Bar.localScale;
            float newProgress = Mathf.Clamp(progress, 0f, 1f);
            Bar.localScale = new Vector3(newProgress, scale.y, scale.z);
            if (!string.IsNullOrEmpty(text))
            {
                Text = text;
            }
        }

        public void Animate(float target, System.Action onComplete = null, float timeOverride = 0f)
        {
            StartCoroutine(AnimateRoutine(target, onComplete, timeOverride));
        }

        IEnumerator AnimateRoutine(float target, System.Action onComplete, float timeOverride)
        {
            _isPlaying = true;
           
            float animTime = AnimationTime;
            if (timeOverride > 0f)
            {
                animTime = timeOverride;
            }

            float elapsed = 0f;
            float startX = Bar.localScale.x;

            // On the last pass elapsed can exceed animTime, and Lerp clamps t to 1, so the bar
            // always ends exactly at target.
            while (elapsed <= animTime)
            {
                if (_skip)
                {
                    _skip = false;
                    // Adding deltaTime afterwards pushes elapsed past animTime. That pass sets the
                    // final value and the loop exits.
                    elapsed = animTime;
                }

                elapsed += Time.deltaTime;
                float localX = Mathf.Lerp(startX, target, elapsed / animTime);
                Set(localX);
                yield return null;
            }

            if (onComplete != null)
            {
                onComplete();
            }
            _isPlaying = false;
        }

        public void AnimateWithText(int current, int target, int max, System.Action onComplete = null, float timeOverride = 0f)
        {
            // Shows the starting value at once, so the label is correct before the first frame of
            // the coroutine.
            Set((float)current / max, (current) + "/" + max);
            StartCoroutine(AnimateWithTextRoutine(current, target, max, onComplete, timeOverride));
        }

        IEnumerator AnimateWithTextRoutine(int current, int target, int max, System.Action onComplete, float timeOverride = 0f)
        {
            _isPlaying = true;
            float animTime = AnimationTime;
            if (timeOverride > 0f)
            {
                animTime = timeOverride;
            }

            float barAnimTime = animTime;
            // When target does not exceed max, the bar and the counter share the full animation
            // time.
            if((target - max) > 0)
            {
                // For current 5, target 15, max 10 and a 1 second animation, the bar time is 1 *
                // (1 - 5/10) = 0.5 seconds.
                barAnimTime = animTime * Mathf.Clamp01(1f - (float) Mathf.Abs(target - max) / (target - current));
            }

            float elapsed = 0f;
            float startX = Bar.localScale.x;
            int currentAmount = current;

            while (elapsed <= animTime)
            {
                if (_skip)
                {
                    _skip = false;
                    elapsed = animTime;
                }
                elapsed += Time.deltaTime;
                // The cast truncates. For current 5, target 15 and halfway time, the label shows
                // 10.
                currentAmount = (int)Mathf.Lerp(current, target, elapsed/ animTime);
                // The end point target/max can be above 1. Set clamps it, so in the overflow case
                // the bar sits full while the counter keeps climbing.
                float localX = Mathf.Lerp(startX, (float)target/max, elapsed/ barAnimTime);
                Set(localX);
                Text = currentAmount + "/" + max;
                yield return null;
            }

            if (onComplete != null)
            {
                onComplete();
            }
            _isPlaying = false;
        }

        public bool IsPlaying()
        {
            return _isPlaying;
        }

        /// <summary>
        /// If no animation is running, the flag stays set until the next one starts. That animation
        /// then finishes on its first frame.
        /// </summary>
        public void Skip()
        {
            _skip = true;
        }

        /// <summary>
        /// The GameObject's name serves as the skip identifier.
        /// </summary>
        public string SkipId
        {
            get
            {
                return gameObject.name;
            }
        }
    }
}
