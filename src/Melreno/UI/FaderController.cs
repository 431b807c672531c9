/*
 * Fades the screen out and back in with two animation clips, and collects callbacks for each
 * direction while a fade runs. FadeOut and FadeIn share a four-state machine that goes from IDLE
 * to FADING_OUT to FADE_IDLE to FADING_IN and back to IDLE. Each completion handler runs and
 * clears its queued callbacks before it moves the state on. A fade-in requested during a fade-out
 * is queued and starts on its own once the fade-out completes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BELNEZA.Keystone;

namespace Melreno.UI
{
    /// <summary>
    /// Controller to manage the screen fader.
    /// </summary>
    public class FaderController : MonoBehaviour
    {
        private const string FADER_IN = "FaderIn";
        private const string FADER_OUT = "FaderOut";

        public Animation FadeAnim;

        private List<Action> _onFadeOutActions = new List<Action>();

        private List<Action> _onFadeInActions = new List<Action>();

        /// <summary>
        /// Starts at IDLE, which is the enum's default value.
        /// </summary>
        private FaderState _currentState;
        public FaderState CurrentState { get { return _currentState; } }

        public enum FaderState
        {
            IDLE,

            FADING_OUT,
            FADE_IDLE,

            FADING_IN
        }

        /// <summary>
        /// The state names that WindowsManager compares CurrentState with.
        /// </summary>
        public static class State
        {
            public const FaderState Idle = FaderState.IDLE;
        }

        /// <summary>
        /// Fades the out.
        /// </summary>
        /// <param name="onFadeOut">On fade out callback.</param>
        public void FadeOut(Action onFadeOut)
        {
            // Queued first so that a call made during FADING_OUT joins the callbacks run when that
            // fade finishes.
            _onFadeOutActions.Add(onFadeOut);
            if (_currentState == FaderState.FADING_OUT)
            {
                return;
            }
            if (_currentState == FaderState.FADE_IDLE || _currentState == FaderState.FADING_IN)
            {
                // When the screen is already out or coming back in, the callback is taken off the
                // queue and run at once instead of starting another fade.
                _onFadeOutActions.RemoveAt(_onFadeOutActions.Count - 1);
                if (onFadeOut != null)
                {
                    onFadeOut();
                }
                return;
            }
            _currentState = FaderState.FADING_OUT;
            // FadeOut plays the clip named by FADER_IN. The lambda handed to PlayWithCallback runs
            // the queued callbacks and then moves the state to FADE_IDLE.
            StartCoroutine(FadeAnim.PlayWithCallback(FADER_IN, () =>
            {
                for (int i = 0; i < _onFadeOutActions.Count; i++)
                {
                    if (_onFadeOutActions[i] != null)
                    {
                        _onFadeOutActions[i]();
                    }
                }
                _onFadeOutActions.Clear();
                _currentState = FaderState.FADE_IDLE;
                // A FadeIn call made during the fade-out left its callback in _onFadeInActions.
                // FadeIn(null) starts that fade-in, and its own null entry is skipped by the null
                // check when the queue runs.
                if (_onFadeInActions.Count > 0)
                {
                    FadeIn(null);
                }
            }));
        }

        /// <summary>
        /// Fades the in.
        /// </summary>
        /// <param name="onFadeIn">On fade in.</param>
        public void FadeIn(Action onFadeIn)
        {
            _onFadeInActions.Add(onFadeIn);
            if (_currentState == FaderState.FADING_IN || _currentState == FaderState.FADING_OUT)
            {
                return;
            }
            // From IDLE the screen is already visible, so the callback runs at once. From
            // FADE_IDLE execution falls through and starts the fade-in.
            if (_currentState == FaderState.IDLE)
            {
                _onFadeInActions.RemoveAt(_onFadeInActions.Count - 1);
                if (onFadeIn != null)
                {
                    onFadeIn();
                }
                return;
            }
            _currentState = FaderState.FADING_IN;
            StartCoroutine(FadeAnim.PlayWithCallback(FADER_OUT, () =>
            {
                // Callbacks added by FadeIn while FADING_IN are also in this list and run here.
                for (int i = 0; i < _onFadeInActions.Count; i++)
                {
                    if (_onFadeInActions[i] != null)
                    {
                        _onFadeInActions[i]();
                    }
                }
                _onFadeInActions.Clear();
                _currentState = FaderState.IDLE;
            }));
        }
    }
}
