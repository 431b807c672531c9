/*
 * Main hub tab that shows either the guild view or the no-guild view, chosen by the static
 * CurrentGuild that the other guild screens read. Opening the tab, or a guild-change event,
 * fetches the player's guild from the server, rebuilds the view and updates CurrentGuild. A
 * coroutine that ticks once per second re-enables the fetch every 60 seconds, so reopening the tab
 * does not call the server every time. The guild id and level are saved in PlayerPrefs per user,
 * and a level above the saved one opens the level-up screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
   public class GuildTabController : TabViewCell
   {
      /// <summary>
      /// Set from the server response in GetGuildInfo; it is null when the player has no guild.
      /// </summary>
      public static Guild CurrentGuild;

      private const string PLAYER_PREFS_PREVIOUS_GUILD_KEY = "PLAYER_PREFS_PREVIOUS_GUILD_KEY";
      private const string PLAYER_PREFS_PREVIOUS_GUILD_LEVEL_KEY = "PLAYER_PREFS_PREVIOUS_GUILD_LEVEL_KEY";

      private GameObject _guildViewObject;
      /// <summary>
      /// Seconds between allowed server refreshes, checked by TimerRoutine.
      /// </summary>
      private float _callFrequencySeconds = 60;
      private WaitForSeconds _oneSecond = new WaitForSeconds(1);
      /// <summary>
      /// Gates GetGuildInfo. It starts true so the first activation fetches, is cleared when a
      /// request is sent, and is set again by the timer, by a guild-change event or by a failed
      /// request.
      /// </summary>
      private bool _shouldCallServer = true;

      #region Public Functions

      public static void GetStatsAndReloadGuilds ()
      {
         // Runs when the alert's single confirm button is pressed. It refreshes the user stats and
         // then broadcasts the event that makes enabled guild tabs fetch their guild info again.
         System.Action OnOkAction = () => {
            WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
            ClientManager.Instance.UserService.GetUserStat(err => {
               WindowsManager.HideLoading(LoadingViewType.SERVER);

               if (err != null)
               {
                  return;
               }

               // Pass along the event that the player's guild has changed - service already updated stat for us.  This
               // prevents players from changing their status in a guild to gain more trophies
               GameEventsManager.Instance.BroadcastMessage("ON_GUILD_PLAYER_GUILD_CHANGE");
            });
         };

         Alert.Show(new Alert.Config
         {
            Title = LocalizationManager.Instance.Localize("ID_GUILD_HAS_BEEN_UPDATED_TITLE"),
            Message = LocalizationManager.Instance.Localize("ID_GUILD_HAS_BEEN_UPDATED_MESSAGE"),
            UILayer = UILayer.POPUP,
            ButtonInfo = new List<string> { LocalizationManager.Instance.Localize("ID_BUTTON_CONFIRM") },
            WindowActions = new List<System.Action> { OnOkAction }
         });
      }

      public static void Preload ()
      {
         // Starts asynchronous loads of both tab views.
         UIPrefabsManager.LoadAsync("Hail/2.0_MainHub/Guilds/MainHubTab_Guilds");
         UIPrefabsManager.LoadAsync("Hail/2.0_MainHub/Guilds/MainHubTab_NoGuilds");
      }

      #endregion

      #region UIMonoBehaviour Functions

      /// <summary>
      /// Shows a placeholder view based on the CurrentGuild held at startup until GetGuildInfo
      /// replaces it.
      /// </summary>
      public void Start ()
      {
         // If this tab is locked, don't do anything yet
         if (MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Chat))
         {
            return;
         }

         // Show something otherwise at first so it doesnt look blank
         if (CurrentGuild == null)
         {
            _guildViewObject = UIPrefabsManager.Load("Hail/2.0_MainHub/Guilds/MainHubTab_NoGuilds");
         }
         else
         {
            _guildViewObject = UIPrefabsManager.Load("Hail/2.0_MainHub/Guilds/MainHubTab_Guilds");
         }
         _guildViewObject.transform.SetParent(transform, false);
      }

      public override void OnTabWillBecomeActive ()
      {
         base.OnTabWillBecomeActive();

         // If this tab is locked, don't do anything yet
         if (MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Chat))
         {
            return;
         }

         // This handler is registered both here and in OnEnable, and removed in
         // OnTabWillBecomeInactive and in OnDisable.
         GameEventsManager.Instance.RegisterListener("ON_GUILD_LEVEL_UP", OnGuildLevelUp);

         GetGuildInfo();
      }

      public override void OnTabWillBecomeInactive ()
      {
         GameEventsManager.Instance.UnregisterListener("ON_GUILD_LEVEL_UP", OnGuildLevelUp);
      }

      public override void OnTabDidBecomeActive()
      {
         base.OnTabDidBecomeActive();

         GameEventsManager.Instance.BroadcastMessage("ON_GUILD_TAB_BECAME_ACTIVE");

         // Compares the saved guild data with the current user stats. Example: a saved level of 3
         // and a current level of 5 open the level-up screen with previous level 4, because one
         // less than the current level is passed. Otherwise the current values are saved so the
         // next check compares against them.
         if (GuildLeveledUp())
         {
            int level = ServiceLocator.Get<IUserStatProvider>().UserStat.GuildLevel - 1;
            OnGuildLevelUp(level);
         }
         else
         {
            // If opening this, we need to update the guild data to be current
            StoreUserGuildInfo();
         }
      }

      private void OnEnable()
      {
         // While the tab is locked, it registers no listeners and starts no timer.
         if (MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Chat))
         {
            return;
         }

         GameEventsManager.Instance.RegisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", OnPlayerGuildChanged);
         GameEventsManager.Instance.RegisterListener("ON_GUILD_LEVEL_UP", OnGuildLevelUp);

         StopCoroutine(TimerRoutine());
         StartCoroutine(TimerRoutine());
      }

      private void OnDisable()
      {
         GameEventsManager.Instance.UnregisterListener("ON_GUILD_PLAYER_GUILD_CHANGE", OnPlayerGuildChanged);
         GameEventsManager.Instance.UnregisterListener("ON_GUILD_LEVEL_UP", OnGuildLevelUp);

         StopCoroutine(TimerRoutine());
      }

      private IEnumerator TimerRoutine()
      {
         int secondsPassed = 0;
         while (true)
         {
            yield return _oneSecond;
            secondsPassed += 1;
            // The count is divided by a float, so the remainder is computed as a float. With 60,
            // ticks 60, 120 and so on re-enable the fetch.
            if (secondsPassed % _callFrequencySeconds == 0)
            {
               _shouldCallServer = true;
            }
         }
      }
         #endregion

         #region GuildView Functions

         private void OnPlayerGuildChanged()
      {
         // Forces a fetch even if the timer has not yet re-enabled it.
         _shouldCallServer = true;
         GetGuildInfo();
      }

      private void GetGuildInfo()
      {
         if (!_shouldCallServer)
         {
            return;
         }

         // Destroy the current guild view
         if (_guildViewObject != null)
         {
            // The old view is destroyed before the request, so the tab shows nothing until the
            // response builds a new view.
            Destroy(_guildViewObject);
         }

         // Cleared before the call so that activations during the request do not send another one.
         _shouldCallServer = false;

         ClientManager.Instance.GuildService.GetUserGuildInfo((ResponseError err, GuildInfoResponse res) => {
            if (err != null)
            {
               // Might not be an error if the player even has a guild
               _shouldCallServer = true;
               // On an error the view is rebuilt from whatever CurrentGuild still holds, and the
               // next activation tries again.
               SetUpGuildView();
               return;
            }

            // When a known guild's level changes, CurrentGuild is updated first so the level-up
            // screen shows the new data with the old level.
            if (CurrentGuild != null && res != null && res.Guild != null && res.Guild.Level != CurrentGuild.Level)
            {
               int previousLevel = CurrentGuild.Level;
               CurrentGuild = res.Guild;
               OnGuildLevelUp(previousLevel);
            }

            // Reset and then reassigned, so a response without a guild leaves CurrentGuild null
            // and the no-guild view is built.
            CurrentGuild = null;
            if (res != null && res.Guild != null)
            {
               CurrentGuild = res.Guild;
            }

            SetUpGuildView();
         });
      }

      private void SetUpGuildView()
      {
         if (CurrentGuild != null)
         {
            _guildViewObject = UIPrefabsManager.Load<GameObject>("Hail/2.0_MainHub/Guilds/MainHubTab_Guilds");
            // If the info group or its controller is missing, the achievements fetch and the
            // update event are both skipped.
            GameObject guildInfoGroup = BELNEZA.Keystone.Utils.FindGameObject("GuildInfoGroup", _guildViewObject, true, false);
            GuildInfoPopupController guildInfoController = null;

            if (guildInfoGroup != null)
            {
               guildInfoController = guildInfoGroup.GetComponent<GuildInfoPopupController>();
            }

            if (guildInfoController != null)
            {
               guildInfoController.Init(CurrentGuild);

               // Get the current achievement cards from the user
               ClientManager.Instance.AchievementService.GetAchievements(true, (ResponseError achErr, AchievementsQuestsResponse achRes) =>
               {
                  if (achErr != null)
                  {
                     return;
                  }

                  // Broadcast only after the achievements have loaded successfully.
                  GameEventsManager.Instance.BroadcastMessage("ON_CURRENT_GUILD_UPDATED");
               });
            }
         }
         else
         {
            // Destroy any guild notifications here
            NotificationsManager.Instance.RemoveAllNotifications(NotificationType.CHAT);

            _guildViewObject = UIPrefabsManager.Load<GameObject>("Hail/2.0_MainHub/Guilds/MainHubTab_NoGuilds");
         }

         _guildViewObject.transform.SetParent(transform, false);
         // Placed as the first child of the tab, so later siblings draw over it.
         _guildViewObject.transform.SetAsFirstSibling();
      }

      private void OnGuildLevelUp (object payload)
      {
         // Saves the current id and level first, so GuildLeveledUp returns false until the level
         // rises again.
         StoreUserGuildInfo();

         // The payload must be a boxed int holding the level before the rise.
         int previousLevel = (int)payload;
         GuildLevelUpScreenController levelUpScreen = WindowsManager.Open<GuildLevelUpScreenController>("Hail/2.0_MainHub/Guilds/6.8_GuildLevelUp", UILayer.POPUP, false);
         levelUpScreen.Init(CurrentGuild, previousLevel, null);
      }

      public static bool GuildLeveledUp()
      {
         UserStat stats = ServiceLocator.Get<IUserStatProvider>().UserStat;
         // Only a rise within the same saved guild counts. An empty guild id or a different guild
         // returns false.
         bool isSameGuild = !string.IsNullOrEmpty(stats.GuildId) && stats.GuildId.Equals(GetUserPreviousGuildId());
         if (isSameGuild && stats.GuildLevel > GetUserPreviousGuildLevel())
         {
            return true;
         }

         return false;
      }

      public static string GetUserPreviousGuildId()
      {
         // Keys end with the user id, so each account on the device keeps its own saved values.
         string key = PLAYER_PREFS_PREVIOUS_GUILD_KEY + ServiceLocator.Get<IUserProvider>().User.Id;
         if (PlayerPrefs.HasKey(key))
         {
            return PlayerPrefs.GetString(key);
         }

         // A missing key gives an empty id here and level 0 in GetUserPreviousGuildLevel.
         return string.Empty;
      }

      public static int GetUserPreviousGuildLevel()
      {
         string key = PLAYER_PREFS_PREVIOUS_GUILD_LEVEL_KEY + ServiceLocator.Get<IUserProvider>().User.Id;
         if (PlayerPrefs.HasKey(key))
         {
            return PlayerPrefs.GetInt(key);
         }

         return 0;
      }

      public static void StoreUserGuildInfo()
      {
         string userId = ServiceLocator.Get<IUserProvider>().User.Id;
         PlayerPrefs.SetString(PLAYER_PREFS_PREVIOUS_GUILD_KEY + userId, ServiceLocator.Get<IUserStatProvider>().UserStat.GuildId);
         PlayerPrefs.SetInt(PLAYER_PREFS_PREVIOUS_GUILD_LEVEL_KEY + userId, ServiceLocator.Get<IUserStatProvider>().UserStat.GuildLevel);
      }

      #endregion
   }
}
