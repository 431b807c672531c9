/*
 * A single stat row: Set takes a Config, fills the icon, name and value text, and picks the
 * widget's starting animation. PlayIntro and PlayAnimateDelta run the intro clip and a count-up
 * from Value to Value + Delta. SetTextToTarget snaps the text to its final value. A stat can be
 * marked as time, in which case its values are treated as milliseconds rounded down to tenths and
 * shown in seconds. The info button opens a tooltip listing PopUpStats and stays disabled until
 * the tooltip is gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA;
using BELNEZA.Client;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using TMPro;

namespace Hail.UI
{

    public class StatWidgetController : StatWidgetBaseController
    {
        /// <summary>
        /// Divisor that turns millisecond stat values into tenths of a second, so 3250 becomes 32.
        /// </summary>
        const int ROUNDED_MILISECONDS = 100;
        /// <summary>
        /// Tenths per second, used by ParseToTime to split a value into whole seconds and a single
        /// decimal digit.
        /// </summary>
        const int MILISECOND_PARSE_FACTOR = 10;
        #region Editor Variables
        [SerializeField]
        Image _StatIcon;
        [SerializeField]
        TextMeshProUGUI _StatNameText;
        [SerializeField]
        TextMeshProUGUI _StatValueText;
        [SerializeField]
        ButtonBaseController _InfoButton;
        #endregion

        #region Public Enums
        public enum Anims
        {
            Idle, Hidden, Intro, Pulse, PulseLoop, IdleFast
        }
        #endregion

        #region Constant Values
        public const string ANIM_STAT_IDLE = "StatWidgetIdle";
        public const string ANIM_STAT_IDLE_FAST = "StatWidgetIdleFast";
        public const string ANIM_STAT_INTRO = "StatWidgetIntro";
        public const string ANIM_STAT_HIDDEN = "StatWidgetHidden";
        public const string ANIM_STAT_PULSE = "StatWidgetLevelUp";
        public const string ANIM_STAT_PULSE_LOOP = "StatWidgetLevelUpLoop";
        #endregion

        #region Private Variables
        /// <summary>
        /// True only when the config is upgradable and its Delta is positive. It chooses pulse
        /// animations and green delta text.
        /// </summary>
        bool _upgradable = false;
        Config _config;
        StatsTooltipController _statsTooltip;
        #endregion

        #region Public Methods
        /// <summary>
        /// Stores the config, builds the text, then picks one starting animation: hidden when
        /// StartHidden, pulse loop when upgradable, idle otherwise. The info button is only
        /// switched on here, and only when there are popup stats and a button exists.
        /// </summary>
        public void Set(Config config)
        {
            _config = config;
            if (_config.Upgradable)
            {
                if (_config.Delta > 0)
                {
                    _upgradable = true;
                }
            }
            SetInfo();
            if (_config.StartHidden)
            {
                PlayAnim(Anims.Hidden);
            }
            else if (_upgradable)
            {
                PlayAnim(Anims.PulseLoop);
            }
            else
            {
                PlayAnim(Anims.Idle);
            }

            if (_config.PopUpStats != null && _config.PopUpStats.Count > 0 && _InfoButton != null)
            {
                _InfoButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// After the intro clip ends, an upgradable widget pulses once and any other widget goes
        /// idle, then onComplete runs.
        /// </summary>
        public override void PlayIntro(Action onComplete = null)
        {
            PlayAnim(Anims.Intro, false, delegate {

                if (_upgradable)
                {
                    PlayAnim(Anims.Pulse);
                }
                else
                {
                    PlayAnim(Anims.Idle);
                }
                if(onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Counts from Value up to Value + Delta over the given duration, starting from the plain
        /// Value text. When Delta is zero or negative, no counting happens and onComplete runs
        /// right away.
        /// </summary>
        public void PlayAnimateDelta(Action onComplete = null, float duration = 1.0f)
        {
            string stringInfo = string.Empty;
            if (_config.Delta > 0)
            {
                _StatValueText.text = _config.Value.ToString();
                StartCoroutine(AnimateDeltaRoutine(_config.Value, _config.Delta, _config.SecondaryValue, _config.SecondaryDelta, onComplete, duration));
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Pressing Space restarts the count-up from the stored config with the default one-second
        /// duration.
        /// </summary>
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Space))
            {
                StartCoroutine(AnimateDeltaRoutine(_config.Value, _config.Delta, _config.SecondaryValue, _config.SecondaryDelta, null));
            }
        }
        #endregion

        #region Private Methods
        void SetInfo()
        {
            if (_StatNameText != null)
            {
                _StatNameText.text = _config.ParsedName;
            }

            string valueText = _config.ParsedValue;
            // The green delta suffix is shown only for upgradable widgets that are not starting
            // hidden.
            if (_upgradable && !_config.StartHidden)
            {
                valueText += string.Format("<color=green> + {0}</color>", _config.ParsedDeltaValue);
            }

            if (_StatValueText != null)
            {
                _StatValueText.text = valueText;
            }

            if (_StatIcon != null)
            {
                _StatIcon.sprite = UIPrefabsManager.LoadSprite(_config.IconPath, false, false, false);
            }
        }

        /// <summary>
        /// Pulse and PulseLoop are turned into Idle whenever the config's Delta is zero or
        /// negative, so a stat that gains nothing never pulses.
        /// </summary>
        public void PlayAnim(Anims animToPlay, bool queued = false, Action callback = null)
        {
            if (animToPlay == Anims.Pulse || animToPlay == Anims.PulseLoop)
            {
                if (_config.Delta <= 0)
                {
                    animToPlay = Anims.Idle;
                }
            }
            PlayAnimInternal(animToPlay, queued, callback);
        }

        /// <summary>
        /// Maps each Anims value to its clip name. Unknown values fall back to the idle clip.
        /// </summary>
        void PlayAnimInternal(Anims animToPlay, bool queued = false, Action callback = null)
        {
            string anim = ANIM_STAT_IDLE;
            switch (animToPlay)
            {
                case Anims.IdleFast:
                    anim = ANIM_STAT_IDLE_FAST;
                    break;
                case Anims.Idle:
                    anim = ANIM_STAT_IDLE;
                    break;
                case Anims.Hidden:
                    anim = ANIM_STAT_HIDDEN;
                    break;
                case Anims.Intro:
                    anim = ANIM_STAT_INTRO;
                    break;
                case Anims.Pulse:
                    anim = ANIM_STAT_PULSE;
                    break;
                case Anims.PulseLoop:
                    anim = ANIM_STAT_PULSE_LOOP;
                    break;
                default:
                    anim = ANIM_STAT_IDLE;
                    break;
            }
            PlayAnimationWithOptions(_Animation, anim, queued, callback);
        }

        /// <summary>
        /// Each frame it adds Time.deltaTime and interpolates from the start to start + delta,
        /// using time / duration, which Mathf.Lerp clamps to 1. It then shows the integer value, or
        /// "value-secondary" when a secondary amount is present, or seconds for time stats. The
        /// loop ends once time passes duration, and the text is then snapped to the target.
        /// </summary>
        public IEnumerator AnimateDeltaRoutine(int startAmount, int delta, int startAmountSecondary, int deltaSecondary, Action onComplete = null, float duration = 1.0f)
        {
            float time = 0;
            int currAmount = startAmount;
            int targetAmount = startAmount + delta;
            int currAmountSecondary = startAmountSecondary;
            int targetAmountSecondary = startAmountSecondary + deltaSecondary;

            // Only the primary amounts are scaled. For example, 3200 ms with a delta of 500
            // becomes 32 to 37, which ParseToTime shows counting from 3.2 to 3.7 seconds.
            if(_config.StatIsTime)
            {
                startAmount /= ROUNDED_MILISECONDS;
                currAmount /= ROUNDED_MILISECONDS;
                targetAmount /= ROUNDED_MILISECONDS;
                delta /= ROUNDED_MILISECONDS;
            }

            string valueText = string.Empty;
            string deltaText = string.Empty;
            int deltaLeft = 0;
            int deltaLeftSecondary = 0;
            bool textIsRange = currAmountSecondary > 0;
            bool useAudioBank = false;
            if(!string.IsNullOrEmpty(AudioBankProgressId))
            {
                useAudioBank = true;
            }

            // Both counters start at 0, so the first frame plays the tick sound whenever the
            // starting value is not 0.
            int lastAmount = 0;
            int lastSecondaryAmount = 0;
            while (time <= duration)
            {
                time += Time.deltaTime;
                currAmount = (int)Mathf.Lerp(startAmount, startAmount + delta, time / duration);
                deltaLeft = targetAmount - currAmount;
                valueText = currAmount.ToString();

                // The secondary value is recomputed only while it is above 0. Once it reaches 0 it
                // stays there for the rest of the loop.
                if(currAmountSecondary > 0)
                {
                    currAmountSecondary = (int)Mathf.Lerp(startAmountSecondary, startAmountSecondary + deltaSecondary, time / duration);
                    deltaLeftSecondary = targetAmountSecondary - currAmountSecondary;
                    if(useAudioBank && currAmountSecondary != lastSecondaryAmount)
                    {
                        AudioManager.Instance.PlayFromAudioBank(AudioBankProgressId);
                    }
                    lastSecondaryAmount = currAmountSecondary;
                    valueText = string.Format("{0}-{1}", currAmount, currAmountSecondary);
                }

                if (_config.StatIsTime)
                {
                    valueText = ParseToTime(currAmount);
                }

                // The tick sound plays only on frames where the integer value changes, not on
                // every frame.
                if(useAudioBank && currAmount != lastAmount)
                {
                    AudioManager.Instance.PlayFromAudioBank(AudioBankProgressId);
                }
                _StatValueText.text = valueText + deltaText;
                lastAmount = currAmount;
                yield return null;
            }
            SetTextToTarget();

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Writes the final value without animation and returns the widget to idle. For example,
        /// with Value 10, Delta 5 and an upgradable widget, the text becomes "15" followed by a
        /// green " + 5".
        /// </summary>
        public void SetTextToTarget()
        {
            int currAmount = _config.Value;
            int targetAmount = _config.Value + _config.Delta;
            int delta = _config.Delta;
            int currAmountSecondary = _config.SecondaryValue;
            int targetAmountSecondary = _config.SecondaryValue + _config.SecondaryDelta;
            int secondaryDelta = _config.SecondaryDelta;

            if (_config.StatIsTime)
            {
                currAmount /= ROUNDED_MILISECONDS;
                targetAmount /= ROUNDED_MILISECONDS;
                delta /= ROUNDED_MILISECONDS;
            }

            string deltaText = string.Empty;
            if(_upgradable)
            {
                // For ranges, the suffix pairs the primary delta with the secondary delta, for
                // example " + 2-3".
                if(currAmountSecondary > 0)
                {
                    deltaText = string.Format("<color=green> + {0}</color>", string.Format("{0}-{1}", delta, _config.SecondaryDelta));
                }
                else if(_config.StatIsTime)
                {
                    deltaText = string.Format("<color=green> + {0}</color>", ParseToTime(delta));
                }
                else
                {
                    deltaText = string.Format("<color=green> + {0}</color>", delta);
                }
            }
            
            if (targetAmountSecondary > 0)
            {
                _StatValueText.text = string.Format("{0}-{1}", targetAmount, targetAmountSecondary) + deltaText;
            }
            else
            {
                _StatValueText.text = targetAmount.ToString() + deltaText;
            }

            // Time stats overwrite the text built above with target seconds and a green delta,
            // even when the widget is not upgradable.
            if(_config.StatIsTime)
            {
                _StatValueText.text = ParseToTime(targetAmount) + string.Format("<color=green> + {0}</color>", ParseToTime(delta));
            }

            PlayAnim(Anims.Idle);
        }

        /// <summary>
        /// Splits tenths into whole seconds and one decimal digit, for example 125 gives "12.5"
        /// followed by the localized seconds word.
        /// </summary>
        private static string ParseToTime(int time)
        {
            //32 => 3.2 seconds
            //33 => 3.3 seconds
            //30 => 3 seconds
            if(time % MILISECOND_PARSE_FACTOR == 0)
            {
                return string.Format("{0} {1}", time / MILISECOND_PARSE_FACTOR, StatInfoUtility.LocalizedSeconds);
            }
            else
            {
                int integerPart = time / MILISECOND_PARSE_FACTOR;
                int decimalPart = time - (integerPart * MILISECOND_PARSE_FACTOR);
                return string.Format("{0}.{1} {2}", integerPart, decimalPart, StatInfoUtility.LocalizedSeconds);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Does nothing without popup stats. If a tooltip is open, it hides it instead and clears
        /// _statsTooltip, which also lets the open routine finish.
        /// </summary>
        public void OnClickInfo()
        {
            if (_config.PopUpStats == null || _config.PopUpStats.Count == 0)
            {
                return;
            }

            if (_statsTooltip != null)
            {
                StatsTooltipController.HideStatsTooltip();
                _statsTooltip = null;
                return;
            }

            StartCoroutine(OpenUnitStatsTooltipRoutine());
        }
        #endregion


        #region Helper Routines
        /// <summary>
        /// Loads the tooltip prefab, fills it with this stat's popup list, and shows it at the info
        /// button's position, or at the widget's position without a button. The position is
        /// captured before a one-frame wait. The button stays disabled until _statsTooltip is
        /// cleared by OnClickInfo or OnDestroy.
        /// </summary>
        IEnumerator OpenUnitStatsTooltipRoutine()
        {
            _InfoButton.Interactable = false;

            StatsTooltipController statTooltip = UIPrefabsManager.Load<StatsTooltipController>("Hail/3.0_DeckManagement/CardSpawnUnitInfoTooltip", false, false, false);
            _statsTooltip = statTooltip;
            statTooltip.SetStats(_config.PopUpStats, _config.Upgradable, "Hail/3.0_DeckManagement/CardSpawnUnitInfoStatWidget");

            Vector3 pos = _InfoButton != null ? _InfoButton.transform.position : transform.position;

            yield return null;

            StatsTooltipController.ShowStatsTooltip(statTooltip, pos, UILayer.DIALOGUE);

            while (_statsTooltip != null)
            {
                yield return null;
            }

            _InfoButton.Interactable = true;
        }
        #endregion

        /// <summary>
        /// Hides the shared stats tooltip and drops the reference, so the tooltip does not outlive
        /// its widget.
        /// </summary>
        private void OnDestroy()
        {
            StatsTooltipController.HideStatsTooltip();
            _statsTooltip = null;
        }

        #region Public Classes
        /// <summary>
        /// All values for one stat row. Value, Delta and the secondary pair hold raw integers, and
        /// Delta is the next value minus the current one. The Parsed strings are the ready-made
        /// display text that SetInfo uses.
        /// </summary>
        [Serializable]
        public class Config
        {
            public string IconPath;
            public string StatName;
            public int Value;
            public int Delta;
            public int SecondaryValue;
            public int SecondaryDelta;
            public string ValueStr;
            public bool Upgradable;
            public bool StartHidden;
            public bool StatIsTime = false;
            public string ParsedValue = string.Empty;
            public string ParsedDeltaValue = string.Empty;
            public string ParsedName = string.Empty;
            public List<StatInfoUtility.IStatInfo> PopUpStats = new List<StatInfoUtility.IStatInfo>();
        } 
        #endregion
        
    }
}
