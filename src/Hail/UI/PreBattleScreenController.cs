/*
 * Drives the hub screen shown before a battle. Init stores the menu config and fight callback,
 * sets up chests, the league icon and the FTE-only elements, and compares current user stats with
 * a stored previous snapshot to detect a league change and new FTE wins. It also sums the soft
 * currency from the last match's drops and passes that sum, negated, to the top bar. When the
 * ON_HAIL_MENU_FADE_IN_COMPLETE event arrives while the screen is enabled, it flies the currency
 * in, runs the FTE step, animates quests, then runs the league-up flow, the news popup or the
 * donation check, and stores the current stats as the new snapshot. Fight opens a confirmation
 * outside FTE and then the opponent search, guarded by a flag that cancel clears.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using UnityEngine;

using Facebook.Unity;
using Newtonsoft.Json;

using TMPro;
using BELNEZA.Client;
using static BELNEZA.Client.Consumables;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
	public class PreBattleScreenController : UIMonoBehaviour
	{
		/// <summary>
		/// Appended to the user id to form the PlayerPrefs key that holds the time of the last
		/// chests-full warning.
		/// </summary>
		private const string SLOTS_FULL_WARNING_KEY 	= "_SLOTS_FULL_WARNING";
#pragma warning disable 0649 // Suppress "SerializeField is never assigned to" warning
		#region serialized fields
		[SerializeField] private ChestGroupController _ChestGroup 			= null;
		[SerializeField] private QuestGroupController _QuestGroup			= null;
		[SerializeField] private LeagueGroupController _CurrentLeagueGroup	= null;
		[SerializeField] private Animation _HubAnim = null;
		[SerializeField] private List<GameObject> _DisableOnFight			= null;
		[SerializeField] private Transform _DropSpawnLocation 				= null;

		[Header("FTE")]
		[SerializeField] private List<GameObject> _DisableForFte			= null;
		[SerializeField] private List<GameObject> _EnableForFte				= null;
		[SerializeField] private ProgressBarController _FteBattleProgressBar= null;
		[SerializeField] private Animation _FteProgressIcon					= null;

		#endregion
#pragma warning restore 0649 // Restore warnings

		/// <summary>
		/// Fetched through the service locator on every access, so each read sees the provider's
		/// current stats.
		/// </summary>
		protected BELNEZA.Client.Model.UserStat UserStats
		{
			get { return ServiceLocator.Get<IUserStatProvider>().UserStat; }
		}

		#region const
		private static string HUB_IN				= "HUBIn";
		private static string HUB_OUT				= "HUBOut";
		#endregion

		private HailMenuMode.Config _config;
		private Action<HailMatchFoundResponse> _onClickFight;
		private int _currentLeague;

		/// <summary>
		/// Set by Init when the league differs from the previous snapshot. The fade-in handler uses
		/// it once and then clears it.
		/// </summary>
		private bool _leagueUp;
		private int _previousLeague;
		private int _previousHighestLeague;

		/// <summary>
		/// Soft currency won in the last match. It is flown in on fade-in and then reset to 0 so it
		/// only plays once.
		/// </summary>
		private int _scGained;
		/// <summary>
		/// Holds the FTE progress animation when a win was gained, otherwise null; it is run on
		/// fade-in.
		/// </summary>
		private Action _onFadeIn;
		/// <summary>
		/// Blocks opening a second search while one is open. Only OnCancel clears it.
		/// </summary>
		private bool _searchingForMatch;
		
		private static Action atm;

		/// <summary>
		/// The fade-in listener is only registered while this component is enabled.
		/// </summary>
		private void OnEnable()
		{
			GameEventsManager.Instance.RegisterListener("ON_HAIL_MENU_FADE_IN_COMPLETE", OnFadeInComplete);
		}

		private void OnDisable()
		{
			GameEventsManager.Instance.UnregisterListener("ON_HAIL_MENU_FADE_IN_COMPLETE", OnFadeInComplete);
		}

		private void OnFadeInComplete()
		{
			if (_scGained > 0)
			{
				Vector3 spawnLocation = transform.position;
				if (_DropSpawnLocation != null)
				{
					spawnLocation = _DropSpawnLocation.position;
				}

				GlobalTopBarController.PlayCurrencyFlySequence(_scGained, global::UI.UIColorsHelper.GetCurrencyColor(Types.SoftCurrency, Color.white), spawnLocation, GlobalTopBarController.FXStatType.SoftCurrency, null);
				_scGained = 0;
			}

			if (_onFadeIn != null)
			{
				_onFadeIn();
			}

			// Animate quests on top of fade in
			if (_QuestGroup != null)
			{
				// The league-up flow, news and donation checks all wait for the quest animation to
				// finish. League-up takes priority, and its flag is cleared first so the flow
				// starts once.
				_QuestGroup.AnimateNewQuestProgress(()=>
					{
					if (_leagueUp)
					{
						_leagueUp = false;
						StartLeagueUpFlow(_previousLeague, _currentLeague);

						// The notifications are stored only when the new league beats the previous
						// highest. For example, highest 3 and now 4 stores them, while climbing
						// back from 2 to 3 does not.
						if (_currentLeague > _previousHighestLeague)
						{
							//OnNewLeague: set new towers notification
							NotificationsManager.Instance.StoreNewNotification(NotificationType.NEW_TOWERS, "NewTowers", null);

							//and set new abilities notification
							NotificationsManager.Instance.StoreNewNotification(NotificationType.NEW_ABILITIES, "NewAbilities", null);
						}
					}
					//check messages
					else if(HailMenuMode.LoginFlow() && MessagingPopupController.CheckNewsAfterLastLogin() && !BELNEZA.FTE.FtueManager.InFteBattles())
					{
						// Here the donation check is passed as the news popup's callback instead
						// of being called directly.
						MessagingPopupController.AutoOpenLatestNewsPost(()=>{ChatManager.Instance.CheckForDonationsWhileAway();});
					}
					else
					{
						//check donations
						ChatManager.Instance.CheckForDonationsWhileAway();
					}
				});
			}

			if (_ChestGroup != null)
			{
				_ChestGroup.PlayChestReceivedAnimation();
			}
			// The snapshot is taken at the end, so the next Init compares against this state.
			ServiceLocator.Get<IUserStatProvider>().StoreCurrentUserStat();
		}

		public void Init(HailMenuMode.Config config, System.Action<HailMatchFoundResponse> onClickFight)
		{
			_config = config;
			_onClickFight = onClickFight;

			// Chest Group
			_ChestGroup.Init(_config);

			// League Icon
			UpdateLeague();

			//Bottom Menu
			//enable or disable the bottom menu items depending on FTE

			bool fteActive = BELNEZA.FTE.FtueManager.InFteBattles();
			// During FTE battles the FTE-only objects are on and the regular ones off; outside FTE
			// this is reversed.
			for(int i = 0; i < _EnableForFte.Count; ++i)
			{
				_EnableForFte[i].SetActive(fteActive);
			}

			for(int i = 0; i < _DisableForFte.Count; ++i)
			{
				_DisableForFte[i].SetActive(!fteActive);
			}

			BELNEZA.Client.Model.UserStat previousStat = ServiceLocator.Get<IUserStatProvider>().PreviousUserStat;
			if(fteActive)
			{
				// Progress is wins divided by the number of FTE battles. With 2 wins and 5 battles
				// the bar is 0.4 and reads "2 / 5 Wins".
				int totalWins = (int) UserStats.TotalWins;
				int winsNeeded = BELNEZA.Client.GamedataManager.Instance.Gamedata.FTEBattles.Items.Count;
				int previousTotalWins = 0;

				if(previousStat != null)
				{
					previousTotalWins = (int) previousStat.TotalWins;
				}

				// After a new win the bar starts at the old value, and _onFadeIn flies a star and
				// animates to the new one. For example, going from 1 to 2 of 5 sets 0.2 now and
				// animates to 0.4 on fade-in.
				if(totalWins > previousTotalWins)
				{
					_onFadeIn = ()=>
					{	
						//spawn a flying star, animate and update progress bar
						FlyingIconSpawnerController spawner = UIPrefabsManager.Load<FlyingIconSpawnerController>("Hail/0.0_Global/FlyingObjectSpawner", false, false, false);
						WindowsManager.AddToCanvas(spawner.gameObject, UILayer.SCREEN);
						float duration = 1;
						spawner.SpawnObjects(1,spawner.transform.position,_FteProgressIcon.transform.position,
						                     "Hail/CommonIcons/PVP/pf_icon_pvp_star_chest", ()=>
						                     {
							AudioManager.Instance.PlayFromAudioBank("ui_star_fly");
							
							_FteProgressIcon.Play();
							_FteBattleProgressBar.Animate((float)totalWins / winsNeeded, ()=>{_FteBattleProgressBar.Text = totalWins + " / " + winsNeeded + " Wins";}, 0f);
						                     }, null, duration, 0f, "_quest");
					};
					_FteBattleProgressBar.Set((float)previousTotalWins / winsNeeded, previousTotalWins + " / " + winsNeeded + " Wins");
				}
				else
				{
					_onFadeIn = null;
					_FteBattleProgressBar.Set((float)totalWins/winsNeeded, totalWins + " / " + winsNeeded + " Wins");
				}
			}

			// if the previous stat exists and the league changed, remember the league up
			if(previousStat != null && _currentLeague != previousStat.League)
			{
				// _currentLeague was just set by UpdateLeague above, so any change counts here,
				// including a drop to a lower league.
				_leagueUp = true;
				_previousLeague = (int) previousStat.League;
				_previousHighestLeague = (int) previousStat.HighestLeague;
			}

			if(_config != null && _config.MatchResponse != null && _config.MatchResponse.Drops != null)
			{
				var scRewards = 0;

				List<IConsumable> rewards = _config.MatchResponse.Drops;

				for(int i = 0; i < rewards.Count; ++i)
				{
					if(rewards[i].ConsumableType() == Types.SoftCurrency)
					{
						scRewards += rewards[i].GetQuantity();
					}
				}

				// The negated sum goes to the top bar now, and the same amount is played as a
				// currency fly on fade-in.
				GlobalTopBarController.UpdateSoftCurrency(false, -scRewards, null);
				_scGained = scRewards;
			}
		}

		private void StartLeagueUpFlow(int previousLevel, int nextLevel)
		{
			// An invisible loading view stays up while HUB_OUT plays, and the arena list is
			// preloaded before it opens.
			WindowsManager.ShowLoading (LoadingViewType.INVISIBLE, true);

			ArenaListPopupController.Preload ();

			// Play league trasition animation
			StartCoroutine(_HubAnim.PlayWithCallback(HUB_OUT, ()=>
				{
					WindowsManager.HideLoading (LoadingViewType.INVISIBLE);
					ArenaListPopupController animHandle = WindowsManager.Open<ArenaListPopupController>("Hail/2.0_MainHub/2.3.1_SearchArenaList");
					// The popup gets both league numbers and whether the new league is a new
					// highest. Closing it plays HUB_IN and runs the donation check.
					animHandle.Init(previousLevel, nextLevel, _currentLeague > _previousHighestLeague, ()=>
						{
							if(_HubAnim != null)
							{
								_HubAnim.Play(HUB_IN);
							}

							//check donations
							ChatManager.Instance.CheckForDonationsWhileAway();
						});
				}));
		}

		public void UpdateLeague()
		{
			// Cached for the league-up comparisons in Init and in the fade-in flow. The league
			// group is only initialised when league data is found.
			_currentLeague = (int) UserStats.League;

			PvpLeagueData currentLeague = GamedataProvider.Gamedata.PvpLeaguesData.GetPlayerLeague();
			
			if (_CurrentLeagueGroup != null && currentLeague != null)
			{
				_CurrentLeagueGroup.Init(currentLeague, OnClickArenaIcon);
			}
		}

		public void OnClickArenaIcon()
		{
			ArenaListPopupController.Preload ();

			if (_HubAnim != null) 
			{
				WindowsManager.ShowLoading (LoadingViewType.INVISIBLE, true);

				StartCoroutine (_HubAnim.PlayWithCallback (HUB_OUT, () => {
					WindowsManager.HideLoading (LoadingViewType.INVISIBLE);
					ArenaListPopupController animHandle = WindowsManager.Open<ArenaListPopupController> ("Hail/2.0_MainHub/2.3.1_SearchArenaList");
					animHandle.Init (_currentLeague, () => {
						if (_HubAnim != null) {
							_HubAnim.Play (HUB_IN);
						}
					});
				}));
			}
			else 
			{
				// Without a hub animation the popup opens at once, with no close callback.
				ArenaListPopupController animHandle = WindowsManager.Open<ArenaListPopupController> ("Hail/2.0_MainHub/2.3.1_SearchArenaList");
				animHandle.Init (_currentLeague, null);
			}
		}

		public void OnClickNews()
		{
			WindowsManager.Open<MessagingPopupController>("Hail/5.0_Messaging/5.0_MOTD");
		}

		public void OnClickHistory()
		{
			WindowsManager.Open<MatchHistoryPopupController>("Hail/0.0_Global/9.0_History");
		}

		public void OnClickFight()
		{
			if(_searchingForMatch)
			{
				return;
			}
			// Deferred so it can run after the confirmation. It hides the hub and HUD, snapshots
			// the stats so the next Init compares against pre-battle values, sets the search flag,
			// and opens the search with the fight and cancel callbacks.
			Action showSearchForOpponent = ()=>
			{
				_HubAnim.Play(HUB_OUT);
				GlobalHudController hud = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY);
				if(hud != null)
				{
					hud.Toggle(false);
				}
				ServiceLocator.Get<IUserStatProvider>().StoreCurrentUserStat();
				_searchingForMatch = true;
				SearchOpponentController searchForOpponent =  WindowsManager.Open<SearchOpponentController>("Hail/2.0_MainHub/MainHubTabs/SearchForOpponents");
				
				searchForOpponent.Init(GamedataProvider.Gamedata.PvpLeaguesData.GetPlayerLeague(), _onClickFight, OnCancel);
			};

			if(!BELNEZA.FTE.FtueManager.InFteBattles())
			{
				BattleConfirmPopupController battleConfirmPopupController = WindowsManager.Open<BattleConfirmPopupController>("Hail/2.0_MainHub/2.1.1_BattleConfirm");
				// The confirmation is told whether exactly 4 chests are active.
				battleConfirmPopupController.Init(InventoryManager.Instance.GetPVPChestsConfig ().ActiveChests.Count == 4, showSearchForOpponent);
			}
			else
			{	
				showSearchForOpponent();
			}
		}

		private void OnCancel()
		{
			// Undoes the search step: the hub animates back in, the HUD shows again and searching
			// is cleared.
			_HubAnim.Play(HUB_IN);

			GlobalHudController hud = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY);
			if(hud != null)
			{
				hud.Toggle(true);
			}
			_searchingForMatch = false;
		}

		/// <summary>
		/// Returns true when no stamp exists, or when the stored stamp falls on a different UTC
		/// calendar day from server time. Every call overwrites the stamp with the current time,
		/// even when it returns false.
		/// </summary>
		private bool ShouldShowChestsFullPopup()
		{
			bool hasPassed = false;
			// The Unix epoch in UTC. GetUTCTime is added to it as seconds.
			DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime serverDate = date.AddSeconds(ClientManager.Instance.GetUTCTime());

			string hasPassedKey = ClientManager.Instance.User.Id + SLOTS_FULL_WARNING_KEY;
			if(PlayerPrefs.HasKey(hasPassedKey))
			{
				double lastTimeStamp = 0;
				string keyValue = PlayerPrefs.GetString(hasPassedKey,string.Empty);
				if(!string.IsNullOrEmpty(keyValue))
				{
					// An unparsable stamp leaves 0, which maps to the epoch date and so counts as
					// a different day.
					Double.TryParse(PlayerPrefs.GetString(hasPassedKey),out lastTimeStamp);
				}

				DateTime lastTimeWarningDate = date.AddSeconds( lastTimeStamp);
						
				// Only the calendar date is compared, so 23:59 on one day and 00:01 the next count
				// as different days.
				if(lastTimeWarningDate.Day != serverDate.Day || lastTimeWarningDate.Month != serverDate.Month || lastTimeWarningDate.Year != serverDate.Year)
				{
					hasPassed = true;
				}
				else
				{
					hasPassed = false;
				}
			}
			else
			{
				hasPassed = true;
			}

			PlayerPrefs.SetString(hasPassedKey, (ClientManager.Instance.GetUTCTime()).ToString());

			return hasPassed;
		}
	}
}
