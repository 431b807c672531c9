using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Lights a given number of stars, either one by one with sounds or all at once.
    /// </summary>
    public class StarRatingWidgetController : MonoBehaviour
    {
        /// <summary>
        /// A list of animator components that reference the star objects. There should be one for each star like a normal star rating controller.
        /// </summary>
        public List<Animator> StarAnimators = new List<Animator>();

        /// <summary>
        /// -1 means no rating has been set; otherwise the rating is reapplied when re-enabled,
        /// since the Animator loses its state while disabled.
        /// </summary>
        int _startCount = -1;
        float _starDelay = 0.4f;

        void OnEnable()
        {
            if (_startCount != -1)
            {
                SetStarRatingImmediate(_startCount);
            }
        }

        void Start()
        {
            // Initially set all stars off.
            for (int i = Math.Max(_startCount, 0); i < StarAnimators.Count; i++)
            {
                // Fires at Start only for stars beyond any rating set earlier, so those stay lit.
                StarAnimators[i].SetTrigger("StarRatingGroupOff");
            }
        }

        /// <summary>
        /// Set the star rating with a count up to and including the StarAnimators list count.
        /// </summary>
        /// <param name="count">The amount of stars.</param>
        /// <param name="onComplete">An optional action to call when the animation is complete.</param>
        public void SetStarRating(int count, Action onComplete = null)
        {
            // Only the upper bound is checked; zero or negative counts light no stars.
            if (count > StarAnimators.Count)
            {
                Debug.LogError("Trying to set more stars than is available!");
                return;
            }
            _startCount = count;
            StartCoroutine(SetStarsRoutine(count, onComplete));
        }

        /// <summary>
        /// Set the star rating with a count up to and including the Animators list count. No animation.
        /// </summary>
        /// <param name="count">The amount of stars.</param>
        public void SetStarRatingImmediate(int count)
        {
            if (count > StarAnimators.Count)
            {
                Debug.LogError("Trying to set more stars than is available!");
                return;
            }

            _startCount = count;
            // Only sets the first count stars; stars beyond that are not turned off.
            for (int i = 0; i < count; i++)
            {
                if (!StarAnimators[i].gameObject.activeSelf)
                {
                    StarAnimators[i].gameObject.SetActive(true);
                }
                StarAnimators[i].SetTrigger("StarRatingGroupOn");
            }
        }

        public void ToggleStars(bool on)
        {
            for (int i = 0; i < StarAnimators.Count; i++)
            {
                StarAnimators[i].gameObject.SetActive(on);
            }
        }

        IEnumerator SetStarsRoutine(int count, Action onComplete)
        {
            for (int i = 0; i < count; i++)
            {
                StarAnimators[i].SetTrigger("StarRatingGroupOn");
                // The sound name follows the star number, so the third star plays ui_fx_star_3.
                AudioManager.Instance.PlayFromAudioBank("ui_fx_star_" + (i + 1));
                // Stars appear 0.4 seconds apart, so three stars finish about 1.2 seconds after
                // the start.
                yield return new WaitForSeconds(_starDelay);
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
