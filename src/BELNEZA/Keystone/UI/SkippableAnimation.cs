/*
 * Lets a tap speed up the clip that the attached Animation is playing. Skip finds the first
 * playing state, sets its speed to 5 and starts a coroutine that restores speed 1 once that clip
 * stops. IsPlaying uses the same search, so SkipAnimationController only skips objects with a clip
 * that is actually running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BELNEZA.Keystone.UI
{
    [RequireComponent(typeof(Animation))]
    public class SkippableAnimation : MonoBehaviour, ISkippable
    {
        private Animation _animation;

        private void Awake()
        {
            _animation = GetComponent<Animation>();
        }

        public bool IsPlaying()
        {
            if (_animation.isPlaying)
            {
                AnimationState anim = null;
                //Anims can only have one AnimationState running
                foreach (AnimationState state in _animation)
                {
                    if (_animation.IsPlaying(state.name))
                    {
                        anim = state;
                        break;
                    }
                }

                if (anim != null) return true;
            }
            return false;
        }

        public void Skip()
        {
            if (_animation.isPlaying)
            {
                AnimationState anim = null;
                //Anims can only have one AnimationState running
                foreach (AnimationState state in _animation)
                {
                    if (_animation.IsPlaying(state.name))
                    {
                        anim = state;
                        break;
                    }
                }

                if (anim != null)
                {
                    // Each extra tap on the same clip starts another waiting coroutine, and each
                    // of them sets the speed back to 1 when the clip ends.
                    StartCoroutine(WaitForAnimationEnd(anim));

                    // For example, a 2-second clip at speed 5 finishes in about 0.4 seconds.
                    if (anim.speed != 5f) anim.speed = 5f;
                }
            }
        }

        public string SkipId
        {
            get { return gameObject.name; }
        }

        IEnumerator WaitForAnimationEnd(AnimationState anim)
        {
            while (_animation.IsPlaying(anim.name)) yield return null;

            anim.speed = 1f;
        }
    }
}
