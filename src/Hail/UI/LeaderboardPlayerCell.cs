/*
 * Leaderboard row for one player. Init fills the shared rank fields, passes name, guild and
 * trophies to the user info widget, and sets the level. Init also remembers the entry's Id and
 * highlights the row when that Id equals the local user's nickname. OnClickUser then fetches that
 * profile from the server and opens the player info popup.
 */
using BELNEZA.Client;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
    public class LeaderboardPlayerCell : LeaderboardCell
    {
        [SerializeField]
        private UserInfoController _PlayerInfoWidget = null;
        [SerializeField]
        private TextMeshProUGUI _LevelText = null;
        [SerializeField]
        private TextMeshProUGUI _PlayerPositionInGuild = null;
        [SerializeField]
        private TextMeshProUGUI _WaveText = null;
        [SerializeField]
        private TextMeshProUGUI _EventTimeText = null;

        private string _username;

        public void Init(BELNEZA.Client.Service.UserLeaderboardInfo userInfo)
        {
            if (userInfo == null)
            {
                return;
            }

            InitBase(userInfo.Position, userInfo.PositionChange);

            UserInfoController.Config config = new UserInfoController.Config();
            // The entry's Id is used as the nickname, and the same value is stored in _username
            // for the highlight and the profile lookup.
            config.Nickname = userInfo.Id;
            config.GuildIcon = userInfo.GuildIcon;
            config.GuildName = userInfo.GuildName;
            config.Trophies = (int)userInfo.Trophies;

            // Unlike the optional fields, the widget and the level text are used without a null
            // check, so the prefab must assign both.
            _PlayerInfoWidget.Init(config);

            _LevelText.text = userInfo.Level.ToString();
            _username = userInfo.Id;

            if(_ColorLayer != null)
            {
                // When either name is empty, the highlight is turned off rather than compared.
                if(!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(ClientManager.Instance.User.Nickname))
                {
                    _ColorLayer.SetActive(_username.Equals(ClientManager.Instance.User.Nickname));
                }
                else
                {
                    _ColorLayer.SetActive(false);
                }
            }
        }

        public void OnClickUser()
        {
            if (string.IsNullOrEmpty(_username))
            {
                return;
            }
            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            // The loading view is hidden in the callback first, so an error closes it without
            // opening a popup.
            ClientManager.Instance.UserService.GetUserProfile(_username, (err, userProfile) =>
            {
                WindowsManager.HideLoading(LoadingViewType.SERVER);
                if (err == null)
                {
                    PlayerInfoController popup = WindowsManager.Open<PlayerInfoController>("Hail/2.0_MainHub/Guilds/6.7_PlayerInfo", UILayer.POPUP);
                    if (popup != null)
                    {
                        // The popup gets the nickname from the returned profile, not the row's
                        // stored Id.
                        popup.Init(userProfile.User.Nickname, false, true);
                    }
                }
            });
        }
    }
}
