/*
 * Leaderboard row for one guild. Init fills the shared rank fields through InitBase and then fills
 * the name, trophies, member count, level and icon, each only when its field is assigned. Init
 * also records the guild id and highlights the row when it is the local user's guild.
 * OpenGuildInfoPopup later uses that id to fetch the guild from the server and show its info
 * popup.
 */
using BELNEZA.Client;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
    public class LeaderboardGuildCell : LeaderboardCell
    {
        [SerializeField]
        private Image _GuildIcon = null;
        [SerializeField]
        private TextController _GuildName = null;
        [SerializeField]
        private TextMeshProUGUI _MembersText = null;
        [SerializeField]
        private TextMeshProUGUI _GuildTrophies = null;
        [SerializeField]
        private TextMeshProUGUI _GuildLevel = null;

        private string _guildId;

        /// <summary>
        /// A null guildInfo leaves the cell untouched, including _guildId from any earlier Init.
        /// </summary>
        public void Init(BELNEZA.Client.Service.GuildsLeaderboardInfo guildInfo)
        {
            if (guildInfo == null)
            {
                return;
            }

            InitBase(guildInfo.Position, guildInfo.PositionChange);

            if (_GuildName != null)
            {
                _GuildName.text = guildInfo.GuildName;
            }

            if (_GuildTrophies != null)
            {
                _GuildTrophies.text = guildInfo.Trophies.ToString();
            }

            if (_MembersText != null)
            {
                _MembersText.text = guildInfo.TotalMembers + "/" + guildInfo.MaxMembers;
            }

            if (_GuildLevel != null)
            {
                _GuildLevel.text = guildInfo.Level.ToString();
            }

            // Falls back to a fixed "none" icon when the guild's icon name has no matching sprite.
            Sprite icon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + guildInfo.GuildIcon);
            if (icon == null)
            {
                icon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
            }
            if (_GuildIcon != null)
            {
                _GuildIcon.sprite = icon;

            }

            _guildId = guildInfo.Id;

            if(_ColorLayer != null)
            {
                // The colour layer is shown only when this guild's Id equals the local user's
                // GuildId. Otherwise it is hidden.
                _ColorLayer.SetActive(guildInfo.Id.Equals(ClientManager.Instance.UserStat.GuildId));
            }
        }

        public void OpenGuildInfoPopup()
        {
            // Stays empty until Init runs with data, so clicks on an uninitialised cell do
            // nothing.
            if (string.IsNullOrEmpty(_guildId))
            {
                return;
            }
            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            ClientManager.Instance.GuildService.GetGuildInfo(_guildId, (err, guildInfo) =>
            {
                // The loading view is hidden before the error check, so a failed request just
                // closes it with no popup.
                WindowsManager.HideLoading(LoadingViewType.SERVER);
                if (err == null)
                {
                    GuildInfoPopupController popup = WindowsManager.Open<GuildInfoPopupController>("Hail/2.0_MainHub/Guilds/6.6_GuildInfo", UILayer.POPUP);
                    if (popup != null)
                    {
                        popup.Init(guildInfo.Guild);
                    }
                }
            });
        }
    }
}
