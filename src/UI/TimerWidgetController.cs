/*
 * Counts down to an absolute UTC time in seconds and shows the remaining time once a second. Init
 * stores the target, works out the remainder against the time provider and restarts the countdown
 * coroutine. After each one-second wait, the coroutine recomputes the remainder from the provider
 * rather than subtracting a second. It calls the expiry callback once the remainder reaches zero.
 */
using System;
using System.Collections;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using TMPro;
using UnityEngine;

namespace UI
{
    public class TimerWidgetController : MonoBehaviour
    {
        public TextMeshProUGUI TimeLabel;

        public int MaxTimeUnits;

        /// <summary>
        /// A timespan representing the time left before expiry.
        /// </summary>
        public TimeSpan TimeLeft { get { return _expiryTime; } }

        TimeSpan _expiryTime;
        double _time;
        Action _onExpire;
        string _format = string.Empty;

        ITimeProvider _timeProvider;
        /// <summary>
        /// Resolved lazily from the service locator on first use, then cached.
        /// </summary>
        ITimeProvider TimeProvider
        {
            get
            {
                if (_timeProvider == null)
                {
                    _timeProvider = ServiceLocator.Get<ITimeProvider>();
                }
                return _timeProvider;
            }
        }

        /// <summary>
        /// A single wait object is reused on every loop pass.
        /// </summary>
        WaitForSeconds _waitOneSecond = new WaitForSeconds(1);

        /// <summary>
        /// Initialize the timer with a time and optional onExpire callback.
        /// </summary>
        /// <param name="time">The time until the timer expires.</param>
        /// <param name="onExpire">An optional callback that fires when the timer expires.</param>
        public void Init(double time, Action onExpire = null, string format = "")
        {
            _time = time;
            // time is an absolute UTC timestamp; with a target of 1000 and a current time of 940,
            // 60 seconds are left.
            _expiryTime = TimeSpan.FromSeconds(_time - TimeProvider.GetUTCTime());
            _onExpire = onExpire;
            _format = format;

            // Stops any earlier countdown, so a second Init does not leave two loops running or
            // fire the old callback.
            StopAllCoroutines();

            // An inactive object cannot start coroutines, so the label stays unchanged and no
            // expiry fires until Init runs again while the object is active.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(CountDownRoutine());
            }
        }

        IEnumerator CountDownRoutine()
        {
            while (_expiryTime.TotalSeconds > 0)
            {
                if (TimeLabel != null)
                {
                    string time = _expiryTime.GetFormattedTime(MaxTimeUnits);
                    if (!string.IsNullOrEmpty(_format))
                    {
                        // The format string receives the formatted time as {0}.
                        time = string.Format(_format, time);
                    }
                    TimeLabel.text = time;
                }
                yield return _waitOneSecond;
                _expiryTime = TimeSpan.FromSeconds(_time - TimeProvider.GetUTCTime());
            }

            // Runs at once, without a label update, if the target had already passed at Init.
            if (_onExpire != null)
            {
                _onExpire();
            }
        }
		
		void OnDestroy() {
			StopAllCoroutines();
		}
    }
}
