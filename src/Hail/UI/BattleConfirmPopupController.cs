using System;
using UI;
using UnityEngine;

namespace Hail.UI
{
    /// <summary>
    /// Popup that asks the player to confirm a fight. Before a search it warns when every chest slot
    /// is taken, so no chest can be won, and closes when the player fights. For a rematch it runs a
    /// countdown instead and fights by itself when time is up; it then stays open until its caller
    /// closes it, and the button and the timer may both call the fight callback.
    /// </summary>
    public class BattleConfirmPopupController : WindowController
    {
        [SerializeField] private GameObject _ChestSlotsFullWarning;
        [SerializeField] private TimerWidgetController _Timer;

        private Action _onFight;
        private bool _closeOnFight;

        public void Init(bool chestSlotsFull, Action onFight)
        {
            _onFight = onFight;
            _closeOnFight = true;
            if (_ChestSlotsFullWarning != null)
            {
                _ChestSlotsFullWarning.SetActive(chestSlotsFull);
            }
            if (_Timer != null)
            {
                _Timer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// expireTime is an absolute UTC time in seconds, as TimerWidgetController takes it.
        /// </summary>
        public void Init(double expireTime, Action onFight)
        {
            _onFight = onFight;
            _closeOnFight = false;
            if (_ChestSlotsFullWarning != null)
            {
                _ChestSlotsFullWarning.SetActive(false);
            }
            if (_Timer != null)
            {
                _Timer.gameObject.SetActive(true);
                _Timer.Init(expireTime, OnFight);
            }
        }

        public void OnFight()
        {
            if (_onFight != null)
            {
                _onFight();
            }
            if (_closeOnFight)
            {
                Close();
            }
        }
    }
}
