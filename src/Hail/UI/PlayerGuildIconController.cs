/*
 * Keeps an Image showing the local user's guild icon, refreshing it on enable and on the
 * guild-change and icon-check events.
 */
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Events;
using BELNEZA.Client;

namespace Hail.UI
{
	public class PlayerGuildIconController : MonoBehaviour
	{
		private Image Icon;

		private void Awake()
		{
			Icon = GetComponent<Image>();
		}

		private void OnEnable()
		{
			SetIcon();

			GameEventsManager.Instance.RegisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", SetIcon);
			GameEventsManager.Instance.RegisterListener("ON_GUILD_CHECK_ICON", SetIcon);
		}

		private void OnDisable()
		{
			GameEventsManager.Instance.UnregisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", SetIcon);
			GameEventsManager.Instance.UnregisterListener("ON_GUILD_CHECK_ICON", SetIcon);
		}

		/// <summary>
		/// Without an icon id it shows the none sprite. Otherwise it loads the sprite named by the
		/// id and falls back to the default sprite when that load returns null. Does nothing while
		/// ClientManager.Instance is null.
		/// </summary>
		private void SetIcon()
		{
			if (ClientManager.Instance == null)
				return;

			string iconId = ClientManager.Instance.UserStat.GuildIcon;
			if (string.IsNullOrEmpty(iconId))
			{
				if (Icon != null)
				{
					Icon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
				}
			}
			else
			{
				if (Icon != null)
				{
					Sprite guildIcon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + iconId);
					if (guildIcon == null)
					{
						guildIcon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_default");
					}

					Icon.sprite = guildIcon;
				}
			}
		}
	}
}
