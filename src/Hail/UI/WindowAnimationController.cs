/*
 * Plays a window's idle, intro and outro clips from its legacy Animation component. Each
 * WindowAnims value's integer position is used as an index into the list of clip names gathered in
 * Awake. StartIntroSequence hides the window off-screen for one frame, then moves it back, plays
 * the intro, then idle, and invokes the callback after idle. A missing clip is treated as an
 * instantly finished animation, so callbacks still run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Keystone;

namespace Hail.UI
{
    [RequireComponent(typeof(Animation))]
    public class WindowAnimationController : MonoBehaviour
    {
        /// <summary>
        /// The declared order matters: IDLE, INTRO and OUTRO map to indices 0, 1 and 2 in
        /// _animationClips.
        /// </summary>
        public enum WindowAnims
        {
            IDLE,
            INTRO,
            OUTRO
        }

        private Animation _anim;

        public Animation anim
        {
            get
            {
                if (_anim == null)
                {
                    _anim = GetComponent<Animation>();
                }
                return _anim;
            }
        }

        private Vector3 _originalPosition;

        public bool AutoPlay = true;

        private List<string> _animationClips = new List<string>();

        private void Awake()
        {
            if (anim != null)
            {
                //Load Animation Names in Order
                _animationClips = new List<string>();
                // A state without a clip or name still adds an empty entry, so later clips keep
                // their index. If the second state has no clip, INTRO resolves to "" and is
                // treated as missing.
                foreach (AnimationState animState in anim)
                {
                    if (animState.clip != null && !string.IsNullOrEmpty(animState.name))
                    {
                        _animationClips.Add(animState.name);
                    }
                    else
                    {
                        _animationClips.Add(string.Empty);
                    }
                }
            }
        }

        public void StartIntroSequence(System.Action callback = null)
        {
            bool playIntro = false;

            // Only an active object with an intro clip gets the off-screen and intro path.
            // Otherwise the code goes straight to idle.
            if (gameObject.activeInHierarchy)
            {
                string introId = GetAnimationId(WindowAnims.INTRO);

                // If the intro animation clip is null, go to idle no matter what.
                playIntro = !string.IsNullOrEmpty(introId);
            }

            if (playIntro)
            {
                // The position is saved before the move, and SetOriginalPos restores it one frame
                // later, just before the intro starts.
                SetOffScreen();
                StartCoroutine(SetOriginalPos(callback));
            }
            else
            {
                Play(WindowAnims.IDLE, callback);
            }
        }

        void SetOffScreen()
        {
            _originalPosition = transform.position;
            Vector3 pos = _originalPosition;
            // Only x and y change, to 999 world units. z keeps its original value.
            pos.x = 999f;
            pos.y = 999f;
            transform.position = pos;
        }

        IEnumerator SetOriginalPos(System.Action callback = null)
        {
            yield return null;
            transform.position = _originalPosition;
            // The caller's callback is passed on to the idle Play, so it fires after idle
            // finishes, not after the intro.
            Play(WindowAnims.INTRO, () =>
            {
                Play(WindowAnims.IDLE, callback);
            });
        }

        public void Play(WindowAnims animationToPlay, System.Action callback = null)
        {
            string animClipName = GetAnimationId(animationToPlay);

            if (!string.IsNullOrEmpty(animClipName))
            {
                // OnAnimationFinished runs when the PlayWithCallback coroutine invokes it.
                StartCoroutine(anim.PlayWithCallback(animClipName, () =>
                {
                    OnAnimationFinished(callback);
                }));
            }
            else
            {
                // In case intro or outro clips are not available, done to prevent any issue.
                OnAnimationFinished(callback);
            }
        }

        private void OnAnimationFinished(System.Action requesterCallback = null)
        {
            if (requesterCallback != null)
            {
                requesterCallback();
            }
        }

        private string GetAnimationId(WindowAnims animIndex)
        {
            if (anim == null || _animationClips == null)
            {
                return null;
            }

            // For an enum, GetHashCode returns its underlying value, so INTRO gives 1.
            int clipIndex = animIndex.GetHashCode();

            // If the Animation has fewer states than the enum has values, the missing ones resolve
            // to null and play as instantly finished.
            if (clipIndex >= _animationClips.Count)
            {
                return null;
            }
            return _animationClips[clipIndex];
        }
    }
}
