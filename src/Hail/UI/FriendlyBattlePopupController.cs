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
        /// <summary>
        /// Callback supplied through Init. GuildChatController passes a method that shows or hides
        /// its pending-battle group.
        /// </summary>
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

        public void Init(Action<bool> onConfirm)
        {
            _onConfirm = onConfirm;
        }

        public void OnClickFight()
        {
            // The request shows in the guild chat until a member accepts it; the match found starts
            // the battle from the hub, a refusal or the timeout hides the pending-battle group.
            System.Action<bool> onConfirm = _onConfirm;
            // The callback is copied into a local so the server callback uses the one held at
            // click time. The request goes out with the user's selected character.
            ClientManager.Instance.GuildService.FriendlyRequest(ClientManager.Instance.User.SelectedCharacter, (matchResponse, err) =>
            {
                // An error or a missing match response reports false, so the opener can hide
                // anything it showed for the pending request.
                if (err != null || matchResponse == null)
                {
                    if (onConfirm != null) onConfirm(false);
                    return;
                }
                // With a match, the Hail game mode is loaded from the response, with the Chat hub
                // screen passed along.
                GameModeManager.Instance.GameModeObject.GetComponent<HailMenuMode>().LoadIntoHailGameMode(matchResponse, MainHubController.HubScreens.Chat);
            });
            // True is reported right away, before the server answers, and the popup closes. A
            // later failure then arrives as a second call, this time with false.
            if (onConfirm != null) onConfirm(true);
            Close();
        }

        public void OnClickInfo()
        {
        }
    }
}
