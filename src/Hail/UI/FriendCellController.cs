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
using BELNEZA.Client.Service;

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// FriendCellController
    ///-----------------------------------------------------------------------------
    public class FriendCellController : UIMonoBehaviour
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        TextMeshProUGUI _Rank;
        [SerializeField]
        UnityEngine.UI.Image _PlayerIcon;
        [SerializeField]
        GameObject _OnlineIcon;
        [SerializeField]
        UnityEngine.UI.Text _PlayerName;
        [SerializeField]
        UnityEngine.UI.Image _GuildIcon;
        [SerializeField]
        UnityEngine.UI.Text _GuildName;
        [SerializeField]
        TextMeshProUGUI _PlayerLevel;
        [SerializeField]
        TextMeshProUGUI _PlayerTrophies;
        /// <summary>
        /// Row data kept from Init so OnClickPlayer can open the same player's profile; it is null
        /// until Init runs.
        /// </summary>
        UserLeaderboardInfo _friend;

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------

        public void Init(UserLeaderboardInfo friend)
        {
            // Each view below is checked for null before use, so a cell prefab may leave any of
            // them unassigned and Init still fills the rest.
            _friend = friend;

            if (_Rank != null)
            {
                // The rank shows the leaderboard Position as a plain number, e.g. a Position of 3
                // becomes "3".
                _Rank.text = _friend.Position.ToString();
            }

            if (_OnlineIcon != null)
            {
                // The online marker is switched on or off to match IsOnline, so a reused cell does
                // not keep a previous friend's state.
                _OnlineIcon.SetActive(friend.IsOnline);
            }

            if (_PlayerIcon != null)
            {
                // The avatar address is built from the friend's Facebook id and handed to
                // DownloadManager, which puts the texture into _PlayerIcon when it arrives.
                string url = "http://graph.facebook.com/" + friend.FacebookId + "/picture?type=square";
                DownloadManager.Instance.DownloadTextureToImage(url, _PlayerIcon, true);
            }

            // The name is looked up through User.GetDisplayName by Id rather than read from a
            // field of the leaderboard entry.
            if (_PlayerName != null)
            {
                // get the username
                _PlayerName.text = User.GetDisplayName(_friend.Id);
            }

            if (_GuildName != null)
            {
                _GuildName.text = friend.GuildName;
            }

            if (_PlayerLevel != null)
            {
                _PlayerLevel.text = _friend.Level.ToString();
            }

            if (_PlayerTrophies != null)
            {
                _PlayerTrophies.text = _friend.Trophies.ToString();
            }
        }

        public void OnClickPlayer()
        {
            // Opens the player info popup on the popup layer. Init is called only when Open
            // returns a controller, and it reads _friend.Id, so this cell's Init must have run
            // first.
            PlayerInfoController infoController = WindowsManager.Open<PlayerInfoController>("Hail/2.0_MainHub/Guilds/6.7_PlayerInfo", UILayer.POPUP);
            if (infoController != null)
            {
                infoController.Init(_friend.Id, false, true); 
            }
        }
    }
}
