/*
 * Runs a full-screen fade image through fade-out and fade-in, either by Animator triggers or by
 * setting the alpha instantly when animation is skipped. FadeOut places the fader in the sibling
 * order, activates it and triggers "FadeOut". FadeIn triggers "FadeIn". Both pass through
 * TriggerAnimator, whose completion callback updates FaderState and a pending count for that
 * direction. The fader deactivates itself only when a fade-in completes while no fade-in or
 * fade-out is still pending. Init must run first so the skip mode and the inactive starting state
 * are set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BELNEZA.Keystone.UI
{
    public class FaderController : MonoBehaviour
    {
        public Image Image;
        public Animator Animator;

        /// <summary>
        /// Set by FadeOut and cleared only in the FadeIn completion that deactivates the object.
        /// </summary>
        public bool Fading;
        bool _skipAnimation;

        /// <summary>
        /// Count the fades whose completion callback has not run yet. They decide whether a
        /// finished fade-in may hide the fader.
        /// </summary>
        int _fadeOutCount;
        int _fadeInCount;

        private State _faderState;

        public State FaderState
        {
            get
            {
                return _faderState;
            }
        }

        public enum State
        {
            FADE_IN_IDLE,
            FADING_OUT,
            FADE_OUT_IDLE,
            FADING_IN
        }

        #region Initialization

        /// <summary>
        /// With skipAnimation, the Animator is disabled and every fade becomes an instant alpha
        /// change with a synchronous callback.
        /// </summary>
        public void Init(bool skipAnimation = false)
        {
            _skipAnimation = skipAnimation;
            if (_skipAnimation)
            {
                Animator.enabled = false;
            }

            gameObject.SetActive(false);
        }

        #endregion

        #region Fading

        public void FadeOut(bool hasThrobber = false, System.Action onComplete = null)
        {
            if (hasThrobber)
            {
                // Places the fader second to last. For example, with 5 children it gets index 3,
                // so the current last child still draws above it.
                transform.SetSiblingIndex(transform.parent.childCount - 2);
            }
            else
            {
                transform.SetAsLastSibling();
            }

            gameObject.SetActive(true);

            Fading = true;

            _fadeOutCount++;

            _faderState = State.FADING_OUT;

            TriggerAnimator("FadeOut", () =>
            {
                _faderState = State.FADE_OUT_IDLE;

                _fadeOutCount--;

                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Does not activate the object or set Fading. It assumes a FadeOut has already made the
        /// fader visible.
        /// </summary>
        public void FadeIn(System.Action<bool> onFadeIn = null)
        {
            _fadeInCount++;

            _faderState = State.FADING_IN;

            TriggerAnimator("FadeIn", () =>
            {
                _faderState = State.FADE_IN_IDLE;

                _fadeInCount--;

                bool allFadedIn = false;

                // Example: if FadeIn is called while a FadeOut is still animating, _fadeOutCount
                // is 1. The fader stays active and the callback receives false.
                if (_fadeInCount == 0 && _fadeOutCount == 0)
                {
                    gameObject.SetActive(false);

                    Fading = false;
                    allFadedIn = true;
                }

                if (onFadeIn != null)
                {
                    onFadeIn(allFadedIn);
                }
            });
        }
        #endregion

        #region Animation
        private void TriggerAnimator(string trigger, System.Action onComplete = null)
        {
            if (_skipAnimation)
            {
                // "FadeOut" makes the image opaque. Any other trigger makes it fully transparent.
                // The callback runs before TriggerAnimator returns.
                if (trigger == "FadeOut")
                {
                    ToggleTransparency(false);
                }
                else
                {
                    ToggleTransparency(true);
                }

                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            // The completion runs only when the TriggerWithCallback coroutine invokes it. If this
            // GameObject is disabled first, the coroutine stops and the counts stay pending.
            StartCoroutine(Animator.TriggerWithCallback(trigger, () =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }));
        }

        private void ToggleTransparency(bool transparent)
        {
            Color color = Image.color;
            if (transparent)
            {
                color.a = 0f;
            }
            else
            {
                color.a = 1f;
            }

            Image.color = color;
        }
        #endregion

    }
}
