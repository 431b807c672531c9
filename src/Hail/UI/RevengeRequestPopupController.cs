/*
 * Shows a popup with a confirm callback and a cancel callback, and closes itself after running
 * whichever one the player picks. If a timer widget is assigned, Init starts a ten-second
 * countdown, and when it expires the cancel path runs, so an unanswered popup acts as a decline.
 */
using System;
using BELNEZA.Keystone.Services;
using UI;
using UnityEngine;

namespace Hail.UI
{
    public class RevengeRequestPopupController : WindowController
    {
        ITimeProvider _timeProvider;
        /// <summary>
        /// Resolved from the service locator on first read and then cached for later reads.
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
        
        [SerializeField] TimerWidgetController _timer;

        Action _onConfirm;
        Action _onCancel;

        /// <summary>
        /// Must run before either button is used, because OnConfirm and OnCancel invoke the stored
        /// delegates without a null check.
        /// </summary>
        public void Init(Action onConfirm, Action onCancel)
        {
            _onConfirm = onConfirm;
            _onCancel = onCancel;
            if (_timer != null)
            {
                _timer.Init(TimeProvider.GetUTCTime() + 10d, OnCancel, LocalizationManager.Instance.Localize("ID_REVENGE_ACCEPT_TIME_REMAINING"));
            }

        }

        public void OnConfirm()
        {
            _onConfirm();
            Close();
        }

        public void OnCancel()
        {
            _onCancel();
            Close();
        }
    }
}
