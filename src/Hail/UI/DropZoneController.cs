/*
 * Shows and hides a canvas holding left and right drop-zone images plus an optional grid preview,
 * and plays a shrink animation on one zone's fill. Toggle either shows the canvas at once or
 * starts FadeOut, while IncreaseDropZone starts IncreaseZoneRoutine. While that routine runs,
 * _increasing makes Toggle only store the requested state, and the routine replays it through
 * Toggle when it finishes. The shared _stop flag cancels a fade in progress and leaves the canvas
 * visible at full alpha.
 */
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Simulation;
using BELNEZA.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    /// <summary>
    /// Manages when the Drop Zone canvas should toggle.
    /// </summary>
    public class DropZoneController : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of the fill animation in IncreaseZoneRoutine.
        /// </summary>
        private const float ANIM_TIME = 1.5f;
        /// <summary>
        /// Share of the zone's fill removed by the end of the animation, so fillAmount goes from 1
        /// down to about 0.6.
        /// </summary>
        private const float INCREASE_VALUE = 0.4f;
        public Canvas Canvas;
        public Image LeftZone;
        public Image RightZone;
        public GameObject GridPreview;
        public float FadeOutTime = 0.5f;
        /// <summary>
        /// Last state passed to Toggle while an animation was running; IncreaseZoneRoutine replays
        /// it when it ends.
        /// </summary>
        private bool _enemyZone = false;
        private bool _grid = false;
        private bool _increasing = false;
        private bool _animLeft = false;
        private bool _animRight = false;
        private bool _stop = false;

        private WaitForSeconds _waitOneSecond = new WaitForSeconds(1);

        public void Toggle(bool enemyZone, bool grid)
        {
            Canvas.GetComponent<CanvasGroup>().alpha = 1;
            // True cancels a running FadeOut at its next frame check; false lets the fade started
            // below run to the end.
            _stop = enemyZone;
            // During an animation the request is only stored; IncreaseZoneRoutine applies it
            // through Toggle once it finishes.
            if (_increasing)
            {
                _enemyZone = enemyZone;
                _grid = grid;
                return;
            }

            if (enemyZone)
            {
                Canvas.gameObject.SetActive(enemyZone);
            }
            else
            {
                Hide();
            }

            if (GridPreview != null)
            {
                GridPreview.gameObject.SetActive(grid);
            }
        }

        public void IncreaseDropZone(bool left)
        {
            // Cancels any fade in progress so the animating zone stays visible.
            _stop = true;
            Canvas.GetComponent<CanvasGroup>().alpha = 1;
            if (left)
            {
                _animLeft = true;
            }
            else
            {
                _animRight = true;
            }

            StartCoroutine(IncreaseZoneRoutine(left));
        }

        private void Hide()
        {
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            // Resetting _stop first means only a Toggle(true) or IncreaseDropZone call made after
            // this point can cancel the fade.
            _stop = false;
            var g = Canvas.GetComponent<CanvasGroup>();
            g.alpha = 1;
            yield return null;

            float time = 0;
            while (time < FadeOutTime)
            {
                // Alpha falls linearly: with FadeOutTime 0.5, at time 0.25 it is 0.5.
                g.alpha = 1 - (time / FadeOutTime);
                time += Time.deltaTime;
                yield return null;
                // Checked after each frame's wait, so a cancel leaves the canvas active at full
                // alpha.
                if (_stop)
                {
                    g.alpha = 1;
                    yield break;
                }


            }

            // Alpha goes back to 1 after deactivating, so the next SetActive(true) shows the
            // canvas without another reset.
            Canvas.gameObject.SetActive(false);
            g.alpha = 1;
            yield return null;
        }

        private IEnumerator IncreaseZoneRoutine(bool left)
        {
            _increasing = true;
            Canvas.gameObject.SetActive(true);
            var zoneImage = RightZone;
            if (left)
            {
                zoneImage = LeftZone;
            }

            // elapsed counts down from ANIM_TIME. At elapsed 0.75 the removed share is 0.4 × 0.5 =
            // 0.2, so fill is 0.8. The last frame can push elapsed below zero, leaving fill
            // slightly under 0.6.
            var elapsed = ANIM_TIME;
            while (elapsed > 0)
            {
                elapsed -= Time.deltaTime;
                float decreaseAmount = INCREASE_VALUE * (1 - (elapsed / ANIM_TIME));
                zoneImage.fillAmount = 1 - decreaseAmount;
                yield return null;
            }

            // Holds the shrunk zone for one second before Toggle requests are applied directly
            // again.
            yield return _waitOneSecond;
            _increasing = false;
            if (left)
            {
                _animLeft = false;
            }
            else
            {
                _animRight = false;
            }

            // If the other side is still animating, its routine does the replay instead.
            if (left && _animRight)
            {
                yield break;
            }

            if (!left && _animLeft)
            {
                yield break;
            }

            Toggle(_enemyZone, _grid);
        }
    }
}
