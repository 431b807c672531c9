/*
 * Guild search panel. It builds a query from the name field, the selected region and the advanced
 * filters, sends it to the guild service, and shows the returned guilds in a scroll view. A search
 * with default values runs as soon as the panel wakes. The minimum and maximum member selectors
 * adjust each other so the minimum always stays below the maximum.
 */
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
   public class GuildSearchController : UIMonoBehaviour, SimpleScrollView.ISimpleScrollViewDelegate
   {
      [SerializeField]
      private SimpleScrollView _GuildsScrollView;
      [SerializeField]
      private TextInputController _GuildNameInput;
      [SerializeField]
      private GameObject _AdvancedSearchGroup;
      [SerializeField]
      private TMPro.TextMeshProUGUI _GuildLocation;
      [SerializeField]
      private ArrowNumberSelectorController _MinMembers;
      [SerializeField]
      private ArrowNumberSelectorController _MaxMembers;
      [SerializeField]
      private ArrowNumberSelectorController _MinPoints;
      [SerializeField]
      private ArrowListSelectorController _CanJoin;

      private List<Guild> _guilds;
      /// <summary>
      /// Null until a region is picked; while null, the query sends the wildcard region.
      /// </summary>
      private LocalizationData _locationSelected;
      #region UMB Functions

      private void Awake()
      {
         _GuildsScrollView.Delegate = this;

         // The minimum ranges from 0 to 99 and the maximum from 1 to 100, so the plus or minus one
         // adjustments in OnMinChanged and OnMaxChanged stay within both ranges.
         _MinMembers.Init(0, 99, -1, OnMinChanged);
         _MaxMembers.Init(1, 100, 50, OnMaxChanged);

         int maxTrophiesAllowed = BELNEZA.Client.GamedataManager.Instance.Gamedata.Constants.GetIntConstant("guild_requirements_max_trophies", 5000);
         // The trophy ceiling comes from a game constant and falls back to 5000 when the constant
         // is absent.
         _MinPoints.Init(0, maxTrophiesAllowed, -1, null);

         // Option index 0 is the yes label, which OnClickSearchGuilds maps to CanJoin = true.
         _CanJoin.Init(new List<string> { LocalizationProvider.Localize("ID_BUTTON_YES"), LocalizationProvider.Localize("ID_BUTTON_NO") }, string.Empty);

         // The first search has no name typed and no region chosen, so both are sent as wildcards.
         OnClickSearchGuilds();
      }

      #endregion

      #region Public Functions

      public void OnClickExpandAdvancedSearch()
      {
         _AdvancedSearchGroup.SetActive(true);
      }

      public void OnClickCloseAdvancedSearch()
      {
         _AdvancedSearchGroup.SetActive(false);
      }

      public void OnBrowseLocation()
      {
         var window = WindowsManager.Open<GuildLocationSelectionController>("Hail/2.0_MainHub/Guilds/6.3.1_SelectRegion", UILayer.POPUP, false);
         window.Init(SelectLocation);
      }

      #endregion

      #region UIMonoBehaviour Functions

      public void OnClickSearchGuilds()
      {
         SearchGuildQuery query = new SearchGuildQuery();

         string name = _GuildNameInput.GetCurrentText();
         // An empty name is sent as the wildcard so that any guild name matches.
         if (string.IsNullOrEmpty(name))
         {
            query.Name = "*";
         }
         else
         {
            query.Name = name;
         }

         if (_locationSelected == null)
         {
            query.Region = "*";
         }
         else
         {
            query.Region = _locationSelected.ID;
         }

         query.MinMembers = _MinMembers.GetCurrentAmount();
         query.MaxMembers = _MaxMembers.GetCurrentAmount();
         query.MinPoints = _MinPoints.GetCurrentAmount();
         if (_CanJoin.GetCurrentIndex() == 0)
         {
            query.CanJoin = true;
         }
         else
         {
            query.CanJoin = false;
         }

         // Just get all the level 1 
         query.Level = 1;

         // Collapses the advanced panel as soon as the request is sent, without waiting for the
         // response.
         OnClickCloseAdvancedSearch();
         ClientManager.Instance.GuildService.SearchGuild(query,
            (ResponseError err, GuildSearchResponse res) => {
               // On an error the previous results stay on screen.
               if (err != null)
               {
                  return;
               }

               _guilds = res.Guilds;
               _GuildsScrollView.SetDirty();

               // The "none found" callout appears for both a null list and an empty list, after
               // the emptied scroll view has been marked for redraw.
               if (_guilds == null || _guilds.Count <= 0)
               {
                  GlobalCalloutsController.ShowCallout(LocalizationManager.Instance.Localize("ID_GUILD_NONE_FOUND"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);
               }
            }
         );
      }

      private void SelectLocation (LocalizationData location)
      {
         _locationSelected = location;
         _GuildLocation.text = LocalizationManager.Instance.Localize(location.Text);
      }

      #endregion

      #region Advanced Search Functions

      private void OnMinChanged()
      {
         int currentMin = _MinMembers.GetCurrentAmount();
         int currentMax = _MaxMembers.GetCurrentAmount();
         // Example: raising the minimum to 50 while the maximum is 50 pushes the maximum to 51.
         if (currentMin >= currentMax)
         {
            _MaxMembers.SetSelection(currentMin + 1);
         }
      }

      private void OnMaxChanged()
      {
         int currentMin = _MinMembers.GetCurrentAmount();
         int currentMax = _MaxMembers.GetCurrentAmount();
         // Example: lowering the maximum to 20 while the minimum is 20 pulls the minimum down to
         // 19.
         if (currentMin >= currentMax)
         {
            _MinMembers.SetSelection(currentMax - 1);
         }
      }

      #endregion

      #region ISimpleScrollViewDelegate

      public int CellCount ()
      {
         // Results arrive asynchronously, so the list stays null until the first search responds.
         if (_guilds == null)
         {
            return 0;
         }

         return _guilds.Count;
      }

      public string GetCellPath (int index)
      {
         return "Hail/2.0_MainHub/Guilds/GuildCell";
      }

      public void SetCell (int index, ScrollViewCell cell)
      {
         GuildCellController guildCell = cell.GetComponent<GuildCellController>();
         if (guildCell != null)
         {
            guildCell.Init(_guilds[index]);
         }
      }

      public Vector2 GetCellSize (int index)
      {
         return Vector2.zero;
      }

      #endregion
   }
}
