/*
 * Window where a guild's settings are edited. Init fills the fields from a guild. The badge and
 * region buttons open popups whose callbacks store the player's choice. OnClickUpdate builds a new
 * Guild from the edited fields and sends it to the server. On success the window closes and
 * broadcasts a guild-change event so that listeners reload guild data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using BELNEZA.Events;

namespace Hail.UI
{
   /// <summary>
   /// Guild settings controller managing storing owners changes to a guilds settings
   /// </summary>
   public class GuildSettingsController : WindowController
   {
      [SerializeField]
      private TMPro.TextMeshProUGUI _GuildName;
      [SerializeField]
      private Image _BadgeIcon;
      [SerializeField]
      private TextInputController _GuildDescription;
      [SerializeField]
      private ArrowListSelectorController _GuildType;
      [SerializeField]
      private ArrowNumberSelectorController _RequiredTrophies;
      [SerializeField]
      private TMPro.TextMeshProUGUI _GuildLocation;

      /// <summary>
      /// The badge id sent on update. It stays null if the guild had no icon and none was picked.
      /// </summary>
      private string _iconSelected;
      private LocalizationData _locationSelected;
      /// <summary>
      /// Maps each selector index to the hash code of the enum member at that position, in the
      /// order Enum.GetValues returns them. OnClickUpdate uses it to turn the chosen index back
      /// into the stored type value.
      /// </summary>
      private Dictionary<int, int> _guildTypeDict = new Dictionary<int, int>();

      #region Public Functions

      public void Init (Guild guild)
      {
         _GuildName.text = guild.Name;
         if (_BadgeIcon != null)
         {
            Sprite guildBadge = null;
            if (string.IsNullOrEmpty(guild.Icon))
            {
               guildBadge = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
            }
            else
            {
               guildBadge = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + guild.Icon);
               _iconSelected = guild.Icon;
            }

            if (guildBadge != null)
            {
               _BadgeIcon.sprite = guildBadge;
            }
         }

         _GuildDescription.SetCurrentText(guild.Message);

         // GetGuildTypes fills the dictionary with Add, so calling Init a second time on the same
         // instance throws on a duplicate index.
         List<string> guildTypes = GetGuildTypes();
         // Preselects the guild's current type by parsing its stored value into GuildTypes and
         // localizing the matching label.
         _GuildType.Init(guildTypes, LocalizationManager.Instance.Localize(string.Format("ID_GUILD_TYPE_{0}", System.Enum.Parse(typeof(GuildTypes), guild._guildType.ToString()))));

         // The trophy requirement can range from 0 to 250000; it is then set to the guild's
         // current minimum.
         _RequiredTrophies.Init(0, 250000, -1, null);
         _RequiredTrophies.SetSelection(guild.MinPoints);

         _GuildLocation.text = guild.GetLocalizedRegion();
      }

      private List<string> GetGuildTypes ()
      {
         List<string> guildTypes = new List<string>();

         int index = 0;
         foreach(GuildTypes gType in System.Enum.GetValues(typeof(GuildTypes)))
         {
            guildTypes.Add(LocalizationManager.Instance.Localize("ID_GUILD_TYPE_" + gType.ToString()));
            _guildTypeDict.Add(index, gType.GetHashCode());
            index++;
         }

         return guildTypes;
      }

      public void OnClickUpdate ()
      {
         if (ClientManager.Instance != null)
         {
            // Starts from a new Guild, so only the fields assigned below are sent.
            Guild guild = new Guild();
            guild.ID = GuildTabController.CurrentGuild.ID;
            guild.Name = _GuildName.text;
            guild.Icon = _iconSelected;
            guild.Message = _GuildDescription.GetCurrentText();
            guild._guildType = _guildTypeDict[_GuildType.GetCurrentIndex()];
            guild.MinPoints = _RequiredTrophies.GetCurrentAmount();
            // Keeps the current guild's region when no new region was chosen.
            guild.Region = (_locationSelected != null) ? _locationSelected.ID : GuildTabController.CurrentGuild.Region;

            WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
            ClientManager.Instance.GuildService.UpdateGuild(guild, (ResponseError err, Guild result) => {
               // Hide loading
               WindowsManager.HideLoading(LoadingViewType.SERVER);

               if (err != null)
               {
                  return;
               }

               Close();
               // The guild tab listens for this event and fetches its guild info again, so it
               // picks up the saved settings.
               GameEventsManager.Instance.BroadcastMessage("ON_GUILD_PLAYER_GUILD_CHANGE");
            });
         }
      }

      public void OnBrowseBadge ()
      {
         var window = WindowsManager.Open<GuildBadgeSelectionController>("Hail/2.0_MainHub/Guilds/6.3.1_SelectBadge", UILayer.POPUP, false);
         window.Init(SelectIcon);
      }

      public void OnBrowseLocation ()
      {
         var window = WindowsManager.Open<GuildLocationSelectionController>("Hail/2.0_MainHub/Guilds/6.3.1_SelectRegion", UILayer.POPUP, false);
         window.Init(SelectLocation);
      }

      #endregion

      #region Browse Functions

      private void SelectIcon (string iconId)
      {
         _iconSelected = iconId;

         Sprite guildBadge = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + iconId);
         if (guildBadge != null)
         {
            _BadgeIcon.sprite = guildBadge;
         }
      }

      private void SelectLocation (LocalizationData location)
      {
         _locationSelected = location;
         _GuildLocation.text = LocalizationManager.Instance.Localize(location.Text);
      }

      #endregion
   }
}
