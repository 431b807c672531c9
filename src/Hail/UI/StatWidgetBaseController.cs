/*
 * Base for stat widgets that own an Animation component. PlayIntro plays the component's default
 * clip and signals its end. PlayAnimationWithOptions plays a named clip in one of three ways: with
 * a completion callback, queued behind the clip already running, or straight away.
 */
using System;
using UnityEngine;
using TMPro;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    public class StatWidgetBaseController : UIMonoBehaviour
    {

        [SerializeField]
        protected Animation _Animation;
        
        /// <summary>
        /// Audio bank entry that derived widgets play as their counters tick. An empty or null id
        /// turns that sound off.
        /// </summary>
        public string AudioBankProgressId = "ui_progress";

        /// <summary>
        /// Runs the default clip through PlayWithCallback as a coroutine on this behaviour, so
        /// stopping this behaviour's coroutines also drops the callback. A null onComplete is
        /// allowed.
        /// </summary>
        public virtual void PlayIntro(Action onComplete = null)
        {

            StartCoroutine(_Animation.PlayWithCallback(delegate {
                if(onComplete != null)
                {
                onComplete();
                }
            }));
        }

        /// <summary>
        /// With no animator, the callback runs at once so callers waiting on it are not left
        /// hanging. When a callback is given, the clip always plays with it and queued is ignored.
        /// Without a callback, the clip is queued only if something is already playing and queued
        /// is true; otherwise it plays immediately.
        /// </summary>
        protected void PlayAnimationWithOptions(Animation animator, string animName, bool queued, Action callback)
        {
            if(animator == null)
            {
                if(callback != null)
                {
                    callback();
                }
                return;
            }

            if(callback != null)
            {
                StartCoroutine(animator.PlayWithCallback(animName, delegate
                {
                    callback();
                }));
            }
            else if(animator.isPlaying && queued)
            {
                animator.PlayQueued(animName);
            }
            else
            {
                animator.Play(animName);
            }
        }
    }
}
