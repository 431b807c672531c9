/*
 * Lists the current guild's perks in a scroll view and acts as that scroll view's delegate. When
 * enabled, it gets every guild perk from a shared PerksManager, and each cell receives one perk
 * along with the guild's current level. Cell sizes are worked out once per index and cached. When
 * the guild levels up, the info header is rebuilt, the size cache is cleared and the list is
 * redrawn.
 */
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Events;

namespace Hail.UI
{
   public class GuildPerksController : UIMonoBehaviour, SimpleScrollView.ISimpleScrollViewDelegate
   {
      [SerializeField]
      private SimpleScrollView _ScrollView;
      [SerializeField]
      private GuildInfoGroupController _GuildInfo;

      /// <summary>
      /// Resolved on the first enable and reused by every later enable.
      /// </summary>
      private PerksManager _perksManager;
      private List<PerksManager.GuildPerks> _guildPerks;

      /// <summary>
      /// Reads the static guild held by the guild tab, so it must be set before this panel is
      /// enabled.
      /// </summary>
      private Guild _Guild { get { return GuildTabController.CurrentGuild; } }
      /// <summary>
      /// Caches the size for each index for GetCellSize. SetUI clears it so sizes are worked out
      /// again after a level change.
      /// </summary>
      private Dictionary<int, Vector2> _cellSizes = new Dictionary<int, Vector2>();

      #region UIMonoBehaviour Functions

      private void Awake ()
      {
         _ScrollView.Delegate = this;
      }

      private void OnEnable ()
      {
         if (_perksManager == null)
         {
            // Reuses a manager already registered with the service locator. Otherwise it creates
            // one and registers it, so later lookups get the same instance.
            PerksManager manager = ServiceLocator.Get<PerksManager>();
            if (manager == null)
            {
               manager = new PerksManager(GamedataProvider);
               ServiceLocator.Register<PerksManager>(manager);
            }

            _perksManager = manager;
         }

         GetPerksAvailable();

         // SetUI never reads its argument; passing the level only matches the event listener
         // signature.
         SetUI(_Guild.Level);

         // The same SetUI handler refreshes the panel whenever the guild levels up while it is
         // enabled.
         GameEventsManager.Instance.RegisterListener("ON_GUILD_LEVEL_UP", SetUI);
      }

      private void OnDisable ()
      {
         GameEventsManager.Instance.UnregisterListener("ON_GUILD_LEVEL_UP", SetUI);
      }

      #endregion

      #region Private Functions

      private void SetUI (object level)
      {
         _GuildInfo.Init(_Guild);

         _cellSizes.Clear();
         _ScrollView.SetDirty();
      }

      private void SelectPerk (PerksManager.GuildPerks perk)
      {
      }

      #endregion

      #region Availabe Perks Functions

      private void GetPerksAvailable ()
      {
         _guildPerks = _perksManager.GetAllGuildPerks();
      }

      #endregion

      #region ISimpleScrollViewDelegate Functions

      public int CellCount ()
      {
         // Relies on OnEnable having filled the perk list before the scroll view asks for cells.
         return _guildPerks.Count;
      }

      public string GetCellPath (int index)
      {
         return "Hail/2.0_MainHub/Guilds/GuildPerkCell";
      }

      public void SetCell (int index, ScrollViewCell cell)
      {
         GuildPerkCellController perkCell = cell.GetComponent<GuildPerkCellController>();
         if (perkCell != null)
         {
            perkCell.Init(_guildPerks[index], _Guild.Level, SelectPerk);
         }
      }

      public Vector2 GetCellSize (int index)
      {
         // The first request for an index works out the size from that perk and stores it; later
         // requests read the cached value.
         if (!_cellSizes.ContainsKey(index))
         {
            _cellSizes.Add(index, GuildPerkCellController.GetCellSizeForPerkCount(_guildPerks[index]));
         }

         return _cellSizes[index];
      }

      #endregion
   }
}
