/*
 * Plays the intros of a list of stat widgets, either all at once or one after another. The
 * sequential path waits for each widget's intro callback, and a Skip call cuts that wait short for
 * the widget currently playing. IsPlaying reports whether the sequential routine is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BELNEZA;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{

    public class StatsAnimationController : MonoBehaviour, ISkippable
    {

        /// <summary>
        /// Skippable id taken from the GameObject's name, so two such controllers with the same
        /// name share an id.
        /// </summary>
        public string SkipId
        {
            get
            {
                return gameObject.name;
            }
        }

        List<StatWidgetBaseController> _statList;
        bool _playing;
        bool _skip;

        /// <summary>
        /// Keeps the list for Skip. When not sequential, every intro starts on the same frame and
        /// onComplete runs at once, without waiting for any intro to end.
        /// </summary>
        public void AnimateStatList(List<StatWidgetBaseController> statList, bool sequence = false, Action onComplete = null)
        {
            _statList = statList;
            if(!sequence)
            {
                foreach(StatWidgetBaseController stat in statList)
                {
                    stat.PlayIntro(delegate {});
                }

                if(onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                StartCoroutine(AnimateStatsInRoutine(statList, onComplete));
            }
        }

        /// <summary>
        /// For each widget, it waits until its intro callback fires or _skip is set, then waits one
        /// more frame before the next widget. A skip is consumed by the current widget only, so the
        /// rest still play in turn.
        /// </summary>
        IEnumerator AnimateStatsInRoutine(List<StatWidgetBaseController> statList, Action onComplete = null)
        {
            _playing = true;
            bool animDone = false;
            foreach(StatWidgetBaseController stat in statList)
            {
                animDone = false;
                stat.PlayIntro(delegate {
                    animDone = true;
                });
                while(!animDone)
                {
                    if(_skip)
                    {
                        _skip = false;
                        break;
                    }
                    yield return null;
                }
                yield return null;
            }

            if(onComplete != null)
            {
                onComplete();
            }

            _playing = false;
        }

        /// <summary>
        /// Plays each widget's default clip at five times normal speed, so the visuals catch up
        /// quickly instead of jumping.
        /// </summary>
        void SetFinalState()
        {
            foreach(StatWidgetBaseController stat in _statList)
            {
                Animation anim = stat.GetComponent<Animation>();
                if(anim != null)
                {
                    anim[anim.clip.name].speed = 5;
                }
            }
        }

        #region Public Methods
        public bool IsPlaying()
        {
            return _playing;
        } 
        #endregion

        /// <summary>
        /// Sets the skip flag and speeds up the clips of every widget in the stored list, including
        /// ones not yet started.
        /// </summary>
        public void Skip()
        {
            _skip = true;
            SetFinalState();
        }
    }
}
