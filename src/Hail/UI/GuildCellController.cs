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

namespace Hail.UI
{
    ///-----------------------------------------------------------------------------
    /// GuildCellController
    ///-----------------------------------------------------------------------------
    public class GuildCellController : UIMonoBehaviour
    {
        //---------------------
        // NESTED TYPES
        //---------------------

        //---------------------
        // MEMBERS
        //---------------------
        [SerializeField]
        UnityEngine.UI.Image _GuildIcon;
        [SerializeField]
        UnityEngine.UI.Text _GuildName;
        [SerializeField]
        TextMeshProUGUI _MemberCount;
        [SerializeField]
        TextMeshProUGUI _GuildLevel;
        [SerializeField]
        TextMeshProUGUI _GuildTrophies;
        /// <summary>
        /// Guild shown by this cell, kept from Init for OnClickGuild.
        /// </summary>
        Guild _guild;

        //---------------------
        // PROPERTIES
        //---------------------

        //---------------------
        // MEMBER METHODS
        //---------------------

        public void Init(Guild guild)
        {
            // Each widget below is filled only when it is assigned in the prefab.
            _guild = guild;

            if (_GuildName != null)
            {
                _GuildName.text = _guild.Name;
            }

            if (_MemberCount != null)
            {
                // Shown as current over maximum members, e.g. 12 members out of 50 becomes
                // "12/50".
                _MemberCount.text = _guild.TotalUsers + "/" + _guild.MaxUsers;
            }

            if (_GuildLevel != null)
            {
                _GuildLevel.text = _guild.Level.ToString();
            }

            if (_GuildTrophies != null)
            {
                // Trophies is assigned to the text as it is, without conversion.
                _GuildTrophies.text = _guild.Trophies;
            }

            if (_GuildIcon != null)
            {
                // A non-empty Icon is used as the sprite name inside the guild icons folder. If
                // the load returns null, the image keeps its current sprite.
                Sprite badgeIcon = null;

                // Check if the icon is not initialized (its empty) and load e "empty" icon if it is.
                if (string.IsNullOrEmpty(_guild.Icon))
                {
                    badgeIcon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
                }
                else
                {
                    badgeIcon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + _guild.Icon);
                }
                    
                if (badgeIcon != null)
                {
                    _GuildIcon.sprite = badgeIcon;
                }
            }
        }

        public void OnClickGuild()
        {
            // Opens the guild info popup and hands it the guild stored by Init. Nothing further
            // happens if Open returns null.
            GuildInfoPopupController controller = WindowsManager.Open<GuildInfoPopupController>("Hail/2.0_MainHub/Guilds/6.6_GuildInfo", UILayer.POPUP);
            if (controller != null)
            {
                controller.Init(_guild);
            }
        }
    }
}
