//-----------------
// USING DIRECTIVES
//-----------------
using UnityEngine;

using Hail.UI;
using TMPro;
using BELNEZA.Client;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using System;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// FriendlyBattlePopupController
    ///-----------------------------------------------------------------------------
    public class FriendlyBattlePopupController : WindowController
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        TextInputController _BattleMessage;
        [SerializeField]
        ArrowListSelectorController _StageSelector;
        System.Action<bool> _onConfirm;

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------
        void Awake()
        {
        }

        /// <summary>
        /// The callback is stored here and held until the popup closes; the chat screen passes its
        /// battle-group toggle so a confirmed fight can show the pending-battle group.
        /// </summary>
        public void Init(Action<bool> onConfirm)
        {
            _onConfirm = onConfirm;
        }

        /// <summary>
        /// Bound from the popup's fight button; the stored callback is the only link back to the
        /// chat screen.
        /// </summary>
        public void OnClickFight()
        {
        }

        public void OnClickInfo()
        {
        }
    }
}
