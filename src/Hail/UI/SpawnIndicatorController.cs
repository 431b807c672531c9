/*
 * Shows a radial countdown for a unit spawn. The fill runs from full to empty over the given
 * seconds, and then an optional flash animation plays. The indicator's GameObject is then removed
 * from the canvas. The two ShowSpawn overloads differ only in how the colour is chosen.
 */
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class SpawnIndicatorController : MonoBehaviour
    {
        [SerializeField]
        private Image Radial;
        [SerializeField]
        private Animation Anim;
        [SerializeField]
        private float FadeTime = 0.5f;

        private const string TIMER_FLASH = "UnitTimerFlash";

        /// <summary>
        /// Uses the opponent or player colour from UIColorsHelper, depending on the flag.
        /// </summary>
        public void ShowSpawn(float seconds, bool isOpponent)
        {
            if(isOpponent)
            {
                Radial.color = UIColorsHelper.OpponentColors.ImageColor;
            }
            else
            {
                Radial.color = UIColorsHelper.PlayerColors.ImageColor;
            }
            StartCoroutine(RadialRoutine(seconds));
        }

        public void ShowSpawn(float seconds, Color radialColor)
        {
            Radial.color = radialColor;
            StartCoroutine(RadialRoutine(seconds));
        }

        private IEnumerator RadialRoutine(float seconds)
        {
            float totalTime = seconds;

            // For example, with seconds = 2 and 0.5 s frames, the fill goes 0.75, 0.5, 0.25, 0. A
            // value of seconds at or below zero skips the loop, which also avoids dividing by
            // zero.
            while (totalTime > 0.0f)
            {
                totalTime -= Time.deltaTime;
                Radial.fillAmount = totalTime / seconds;
                yield return null;
            }

            if (Anim != null)
            {
                Anim.Play(TIMER_FLASH);
                // Waits for the flash to finish, so the object is not removed mid-animation.
                while (Anim.isPlaying)
                {
                    yield return null;
                }
            }

            WindowsManager.RemoveFromCanvas(gameObject);
        }
    }
}
