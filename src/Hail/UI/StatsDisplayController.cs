/*
 * Builds a column of stat widgets for a card at a given level and then animates them in. SetStats
 * gets the stat list for the chosen display type, optionally drops stats that do not increase,
 * replaces the container's children, and records each widget under its Config. AnimatsStatsIn
 * plays the intros and optional count-ups, either all together or one by one. In the one-by-one
 * case, Update turns a click or touch into a fast-forward for the current widget while skipping is
 * allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA;
using BELNEZA.Keystone;

namespace Hail.UI
{

    public class StatsDisplayController : MonoBehaviour
    {
        #region Private Variables
        /// <summary>
        /// Keyed by Config instance. Config has no equality override, so each key is a distinct
        /// object. The sequential animation walks this dictionary.
        /// </summary>
        Dictionary<StatWidgetController.Config, StatWidgetController> _widgetByStatInfo = new Dictionary<StatWidgetController.Config, StatWidgetController>();
        #endregion

        #region Editor Variables
        [SerializeField]
        Transform _Container;
        #region Animation Values to be tweaked
        [SerializeField]
        float _ValueAnimateTime = 1.0f;
        #endregion
        #endregion

        /// <summary>
        /// Returns early and leaves existing widgets in place when the stat source gives a null or
        /// empty list. Otherwise the container is rebuilt from scratch.
        /// </summary>
        public void SetStats(CardModel model, int level, StatInfoUtility.StatsDisplayType displayType, bool animateIn = false, bool upgradePreview = false, bool removeUnchanged = false, string prefabPath = "Hail/3.0_DeckManagement/CardInfoStatWidget", bool showPopUp = true)
        {
            List<StatInfoUtility.IStatInfo> stats;
            switch (displayType)
            {
                case StatInfoUtility.StatsDisplayType.FTE:
                    stats = StatInfoUtility.GetStatsForCardFTE(model, level, upgradePreview);
                    break;
                case StatInfoUtility.StatsDisplayType.PREVIEW:
                    stats = StatInfoUtility.GetStatsForCardPreviewTooltip(model, level, upgradePreview);
                    break;
                default:
                    stats = StatInfoUtility.GetStatsForCard(model, level, upgradePreview);
                    break;
            }

            if (stats == null || stats.Count == 0)
            {
                return;
            }

            // Keeps only stats whose next value is higher. For example, 10 to 10 or 10 to 8 is
            // removed, while 10 to 12 stays. The loop runs backwards so RemoveAt does not shift
            // entries still to be checked.
            if (removeUnchanged)
            {
                for (int i = stats.Count - 1; i >= 0; i--)
                {
                    if (stats[i].GetIntValue() >= stats[i].GetIntNextValue())
                    {
                        stats.RemoveAt(i);
                    }
                }
            }

            // Destroy takes effect at the end of the frame, so old children are gone visually
            // after this frame while new ones are added at once.
            foreach (Transform child in _Container.transform)
            {
                Destroy(child.gameObject);
            }
            _widgetByStatInfo.Clear();
            for (int i = 0; i < stats.Count; i++)
            {
                StatInfoUtility.IStatInfo currStat = stats[i];
                StatWidgetController.Config config = new StatWidgetController.Config();
                config.IconPath = currStat.GetIconPath();
                config.StatName = currStat.GetLocalizedName();
                config.Value = currStat.GetIntValue();
                // Delta is the gain at the next level, for example 12 - 10 = 2, and the secondary
                // delta follows the same rule.
                config.Delta = currStat.GetIntNextValue() - config.Value;
                config.SecondaryValue = currStat.GetSecondaryIntValue();
                config.SecondaryDelta = currStat.GetSecondaryIntNextValue() - config.SecondaryValue;
                config.ValueStr = currStat.GetStringValue();
                config.Upgradable = upgradePreview;
                config.StartHidden = animateIn;
                config.ParsedName = currStat.GetParsedName();
                config.ParsedValue = currStat.GetParsedValue();
                config.ParsedDeltaValue = currStat.GetParsedDeltaValue();
                // A stat that reports HasPopUp must be a UnitStatInfo, otherwise the cast throws.
                // GetChildren chooses between the spawn-unit popup list and the summon-unit list.
                if (currStat.HasPopUp() && showPopUp)
                {
                    StatInfoUtility.UnitStatInfo statProperty = (StatInfoUtility.UnitStatInfo)stats[i];
                    if (statProperty.GetChildren)
                    {
                        config.PopUpStats = StatInfoUtility.GetStatInfoListForSpawnUnitPopup(statProperty.StatType, model, level, upgradePreview, statProperty.ListIndex);
                    }
                    else
                    {
                        config.PopUpStats = StatInfoUtility.GetStatInfoListForSummonUnits(model, statProperty.ListIndex, level, upgradePreview);
                    }
                }
                config.StatIsTime = currStat.IsTimeStat();
                StatWidgetController statWidget = UIPrefabsManager.Load<StatWidgetController>(prefabPath, false, false, false);
                statWidget.Set(config);
                // Passing false keeps the prefab's local layout values under the container instead
                // of preserving its world position.
                statWidget.transform.SetParent(_Container, false);
                _widgetByStatInfo.Add(config, statWidget);
            }
        }

        /// <summary>
        /// Stores the skippable flag that Update reads. When not sequential, every intro and
        /// count-up starts together and onComplete runs immediately.
        /// </summary>
        public void AnimatsStatsIn(Action onComplete = null, bool sequence = false, bool animateNumbers = false, bool skippable = false)
        {
            _skippable = skippable;
            if (!sequence)
            {
                foreach(KeyValuePair<StatWidgetController.Config, StatWidgetController> stat in _widgetByStatInfo)
                {
                    stat.Value.PlayIntro(delegate { });
                    if (animateNumbers)
                    {
                        stat.Value.PlayAnimateDelta(null, _ValueAnimateTime);
                    }
                }

                if(onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                StartCoroutine(AnimateStatsInRoutine(animateNumbers, onComplete));
            }
        }

        /// <summary>
        /// Processes widgets one at a time in the dictionary's enumeration order, waiting on
        /// animDone. With animateNumbers and skippable, the wait lasts until the count-up ends.
        /// Without skippable, it ends as soon as the intro ends, so the count-up keeps running
        /// while the next widget starts.
        /// </summary>
        IEnumerator AnimateStatsInRoutine(bool animateNumbers, Action onComplete = null)
        {
            bool animDone = false;
            foreach(KeyValuePair<StatWidgetController.Config, StatWidgetController> stat in _widgetByStatInfo)
            {
                animDone = false;
                // Without animateNumbers, animDone is set when the intro ends unless skippable, in
                // which case the loop waits until a tap sets _fastForward.
                stat.Value.PlayIntro(delegate {
                    if (animateNumbers)
                    {
                        stat.Value.PlayAnimateDelta(delegate {
                            if(_skippable)
                            {
                                animDone = true;
                            }
                        },_ValueAnimateTime);
                        if(!_skippable)
                        {
                            animDone = true;
                        }
                    }
                    else if(!_skippable)
                    {
                        animDone = true;
                    }
                });
                while(!animDone)
                {
                    // Fast-forward stops the widget's coroutines, including its count-up, plays
                    // the fast idle clip, and snaps the text to its final value.
                    if(_fastForward)
                    {
                        stat.Value.StopAllCoroutines();
                        stat.Value.PlayAnim(StatWidgetController.Anims.IdleFast);
                        stat.Value.SetTextToTarget();
                        animDone = true;
                    }
                    yield return null;
                }
                // The flag is cleared after each widget, so an earlier tap does not carry over to
                // the widget waited on next.
                _fastForward = false;
                yield return null;
            }

            if(onComplete != null)
            {
                onComplete();
            }
        }

        private bool _skippable;
        private bool _fastForward;
        private void Update()
        {
            if(_skippable)
            {

                // Any held touch counts, not only a new one, so a finger kept down keeps
                // fast-forwarding each widget as it is reached.
                if(Input.GetMouseButtonDown(0) || Input.touchCount > 0)
                {
                    _fastForward = true;
                }
            }
        }
    }
}
