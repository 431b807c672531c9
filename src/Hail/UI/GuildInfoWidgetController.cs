/*
 * Shows a guild's name and icon, with fallbacks. With no name, it shows the localized no-guild
 * text and the none icon. A named guild whose icon name is empty or whose sprite fails to load
 * gets the default icon. Text or image fields that are not assigned are simply skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;

namespace Hail.UI { 
    public class GuildInfoWidgetController : UIMonoBehaviour {

        [SerializeField] private Image _GuildIcon;
        [SerializeField] private TextMeshProUGUI _GuildName;

        public void Set(string guildName, string guildIcon) { 

            if (string.IsNullOrEmpty(guildName)) { 
             
                if (_GuildName != null) {
                    _GuildName.text = LocalizationProvider.Localize("ID_STAT_NO_GUILD");
                }

                if (_GuildIcon != null) {
                    _GuildIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
                }

            } else {
                if (_GuildName != null) {
                    _GuildName.text = guildName;
                }

                if (_GuildIcon != null) {

                    Sprite icon = null;
                    if (!string.IsNullOrEmpty(guildIcon)) { 
                        icon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + guildIcon);
                    }
                    
                    // Catches both an empty icon name and a name whose sprite loads as null.
                    if (icon == null) { 
                        icon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_default");
                    }
                    _GuildIcon.sprite = icon;
                }
            }
        }
    }
}
