/*
 * Base class for windows. Init stores the close callback and decides whether the open sound plays.
 * Start then plays that sound and runs the intro animation, if there is one, before calling
 * OnWindowIntroComplete. Both Close overloads go through InternalClose, which plays the outro if
 * AutoPlay is set and then calls the caller's callback followed by onClose. For windows opened by
 * WindowsManager, onClose is OnWindowClosed, which removes and destroys the window.
 */
using UnityEngine;
using System;
using BELNEZA.Keystone.UI;

namespace Hail.UI {
    public class WindowController : UIMonoBehaviour
    {
        [SerializeField]
        protected WindowAnimationController _WindowAnimator;

        /// <summary>
        /// Set by Init and called with this window once closing has finished.
        /// </summary>
        protected Action<WindowController> onClose;

        /// <summary>
        /// When true, the open sound plays on any layer, not only on popup or critical layers.
        /// </summary>
        public bool forceAudioEvent = false;
        public string audioEvent_onopen = "ui_popup";

        /// <summary>
        /// Starts as true and is cleared by Init, so a window whose Start runs without Init tries
        /// the sound on any layer.
        /// </summary>
        private bool useAudioEvent = true;

        #region Setup
        /// <summary>
        /// The default layer matches neither POPUP nor CRITICAL, so then only forceAudioEvent
        /// enables the sound. Init must run before Start to have an effect. WindowsManager calls it
        /// right after instantiating the window.
        /// </summary>
        public void Init( Action<WindowController> onClose, UILayer layer = UILayer.NUM_UILayer)
        {
            this.onClose = onClose;

            useAudioEvent = false;

            if (forceAudioEvent || (layer == UILayer.POPUP || layer == UILayer.CRITICAL) )
            {
                if (
                    audioEvent_onopen != null &&
                    audioEvent_onopen != string.Empty
                )
                {
                    useAudioEvent = true;
                }

            }
        }
        #endregion

        #region Unity Implementation

        // Setup calls.
        protected virtual void Awake ()
        {

        }

        protected virtual void Start ()
        {
            //Make sure to set AutoPlay to false if the
            //window plans on overwriting this variable.
            if ( useAudioEvent && AudioManager.Instance != null )
            {
                AudioManager.Instance.PlayFromAudioBank( audioEvent_onopen );
            }
            // Without an animator, or with AutoPlay off, OnWindowIntroComplete is called straight
            // away inside Start.
            if ( _WindowAnimator != null && _WindowAnimator.AutoPlay )
            {
                _WindowAnimator.StartIntroSequence( OnWindowIntroComplete );
            }
            else
            {
                OnWindowIntroComplete();
            }
        }
        #endregion

        #region Public Implementation
        // Called to notify the window that its enter animation has completed.
        protected virtual void OnWindowIntroComplete()
        {

        }

        public virtual void Refresh()
        {
        }

        /// <summary>
        /// A call with no arguments resolves to this overload rather than the one with an optional
        /// parameter. Both reach InternalClose.
        /// </summary>
        public virtual void Close()
        {
            InternalClose ( null );
        }

        public virtual void Close (Action onScreenClosed = null)
        {
            InternalClose ( onScreenClosed );
        }
        #endregion

        #region Private Implementation
        private void InternalClose(Action onScreenClosed)
        {
            if ( _WindowAnimator != null && _WindowAnimator.AutoPlay )
            {
                _WindowAnimator.Play (
                    WindowAnimationController.WindowAnims.OUTRO,
                    () =>
                    {
                        // The caller's callback runs before onClose, so it still sees the window
                        // before WindowsManager removes and destroys it.
                        if (onScreenClosed != null)
                        {
                            onScreenClosed();
                        }

                        if (onClose != null )
                        {
                            onClose( this );
                        }
                    }
                );
            }
            else
            {
                if (onScreenClosed != null)
                {
                    onScreenClosed();
                }

                if (onClose != null )
                {
                    onClose( this );
                }
            }
        }
        #endregion
    }
}
