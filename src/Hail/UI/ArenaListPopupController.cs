/*
 * Runs the scrollable popup that lists every PvP league and serves as its scroll view's data
 * source. Awake measures the cell prefabs and reads the league list. Init stores the player's
 * league and an action that Update runs once the scroll view is ready; that action scrolls to a
 * league. After a promotion, the second Init overload starts at the previous league. When the
 * window intro completes, the view scrolls to the current league and, after a delay, may open a
 * popup for the league's new tower and ability before the close button is enabled again. Each
 * row's height grows with its number of card unlocks.
 */
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.Services;
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using UnityEngine.UI.Extensions;

namespace Hail.UI
{
	public class ArenaListPopupController : WindowController, SimpleScrollView.ISimpleScrollViewDelegate
	{
		private const string PREFAB_LOCATION = "Hail/2.0_MainHub/2.3.1_SearchArenaList";
		private const string CELL_LOCATION = "Hail/2.0_MainHub/ArenaListCell";
		private const string UNLOCKS_CELL_LOCATION = "Hail/2.0_MainHub/ArenaUnlocksCell";

		/// <summary>
		/// Loads every prefab path this popup and its cells request, including each league icon,
		/// ahead of opening.
		/// </summary>
		public static void Preload()
		{
			UIPrefabsManager.Load(PREFAB_LOCATION);
			UIPrefabsManager.Load(CELL_LOCATION);
			UIPrefabsManager.Load(UNLOCKS_CELL_LOCATION);
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_0_training");
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_1_pirate");
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_2_egypt"); 
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_3_gothic"); 
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_4_feudal");
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_5_wildwest");
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_6_olympus");
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_7_future");
			UIPrefabsManager.Load( "Hail/CommonIcons/Leagues/league_8_legendary");
		}

		[SerializeField] private SimpleScrollView _ScrollView;
		[SerializeField] private ButtonBaseController _CloseButton;
		[SerializeField] private float _CellBottomMargin = 20;
		[SerializeField] private float _UnlocksCellYSpacing = 5;
		[SerializeField] private float _UnlocksPopupYieldTime = 1;

		private List<PvpLeagueData> _leagueDatas = new List<PvpLeagueData>();
		private float _cellStartHeight = 410;
		private float _cellStartWidth = 450;
		private float _unlocksCellHeight = 77;
		private int _cellsPerRow = 4;
		private int _currentLeague;
		private System.Action _onClose;
		private bool _runFirstUpdate = true;
		private bool _animateToCurrent;
		private bool _showUnlocks;
		private System.Action _onFirstUpdate;

		protected override void Awake()
		{
			// The default cell sizes are replaced by the prefabs' sizeDelta when the prefabs load,
			// so GetCellSize follows the prefabs.
			GameObject prefab = UIPrefabsManager.Load(CELL_LOCATION);
			if (prefab != null)
			{
				RectTransform cellRT = prefab.GetComponent<RectTransform>();
				_cellStartWidth = cellRT.sizeDelta.x;
				_cellStartHeight = cellRT.sizeDelta.y;
			}

			GameObject unlocksCellPrefab = UIPrefabsManager.Load(UNLOCKS_CELL_LOCATION);
			if (unlocksCellPrefab != null)
			{
				RectTransform unlocksCellRT = unlocksCellPrefab.GetComponent<RectTransform>();
				_unlocksCellHeight = unlocksCellRT.sizeDelta.y;
			}

			// League numbers are used directly as indices into this list and as scroll cell
			// indices, so list position and league number are treated as the same.
			_leagueDatas = GamedataProvider.Gamedata.PvpLeaguesData.Items;
			_ScrollView.Delegate = this;
			_ScrollView.GetComponent<UI_ScrollRectOcclusion>().Init();
		}

		private void Update()
		{
			// The stored action waits until the scroll view reports Ready, then runs once. Each
			// Init arms it again.
			if (_runFirstUpdate)
			{
				if (_ScrollView.Ready)
				{
					if (_onFirstUpdate != null)
					{
						_onFirstUpdate();
					}

					_runFirstUpdate = false;
				}
			}
		}

		public void Init(int currentLeague, System.Action onClose = null)
		{
			_currentLeague = currentLeague;
			_onClose = onClose;
			_runFirstUpdate = true;
			_onFirstUpdate = () =>
			{
				_ScrollView.ScrollToPosition(-_ScrollView.GetCellPosition(currentLeague).y, true, null);
			};
		}

		/// <summary>
		/// Promotion variant: the first update scrolls to the previous league and sets the flag for
		/// moving to the current one, which OnWindowIntroComplete carries out. When unlocks are to
		/// be shown, the close button stays disabled until that step ends.
		/// </summary>
		public void Init(int previousLeague, int currentLeague, bool showUnlocks, System.Action onClose = null)
		{
			_currentLeague = currentLeague;
			_onClose = onClose;
			_runFirstUpdate = true;
			_showUnlocks = showUnlocks;
			if (_CloseButton != null)
			{
				if (_showUnlocks)
				{
					_CloseButton.SetState(ButtonState.DISABLED);
				}
			}

			_onFirstUpdate = () =>
			{
				_ScrollView.ScrollToPosition(-_ScrollView.GetCellPosition(previousLeague).y, true, null);
				_animateToCurrent = true;
			};
		}

		protected override void OnWindowIntroComplete()
		{
			base.OnWindowIntroComplete();
			// _animateToCurrent is set only by the first-update action, so the move to the current
			// league happens only if the scroll view was ready before the intro finished.
			if (_animateToCurrent)
			{
				//can't use _ScrollView.ScrollToCell(_currentIndex) because the cellHeights aren't uniform
				float position = _ScrollView.GetCellPosition(_currentLeague).y;
				_ScrollView.ScrollToPosition( -position, false, () =>
				{
					if( _showUnlocks)
					{
						StartCoroutine(WaitToShowUnlocks(() => 
						{
							string towerId = string.Empty;
							string abilityId = string.Empty;

							if(_currentLeague >= 0 && _currentLeague < _leagueDatas.Count)
							{
								// When a league unlocks several abilities or towers, only the last
								// of each in list order is shown.
								List<string> unlocks = _leagueDatas[_currentLeague].CardUnlocks;
								for (int i = 0; i < unlocks.Count; ++i)
								{
									if (CardManager.IsAbility(unlocks[i]))
									{
										abilityId = unlocks[i];
									}
									else if (CardManager.IsTower(unlocks[i]))
									{
										towerId = unlocks[i];
									}
								}
							}
							// The unlocks popup opens only if a tower or ability was found. The
							// close button is re-enabled either way.
							if( !string.IsNullOrEmpty( towerId) || !string.IsNullOrEmpty( abilityId))
							{
								LeaguePromotionUnlocksPopupController popup = WindowsManager.Open<LeaguePromotionUnlocksPopupController>("Hail/2.0_MainHub/2.0.2.1_NewTower", UILayer.POPUP);
								popup.Init(towerId, abilityId, (int) ServiceLocator.Get<IUserStatProvider>().UserStat.Level);
							}

							if (_CloseButton != null)
							{
								_CloseButton.SetState(ButtonState.ACTIVE);
							}
						}));
					}
					else if (_CloseButton != null)
					{
						_CloseButton.SetState(ButtonState.ACTIVE);
					}
				});
			}
		}

		private IEnumerator WaitToShowUnlocks(System.Action action)
		{
			yield return new WaitForSeconds( _UnlocksPopupYieldTime);
			if(action != null)
			{
				action.Invoke();
			}
		}

		public void OnClickClose()
		{
			Close();
		}

		public override void Close()
		{
			base.Close(_onClose);
		}

		private void OnDestroy()
		{
			// Broadcasts a fixed event name so listeners learn the popup was destroyed.
			GameEventsManager.Instance.BroadcastMessage("ON_ARENA_LIST_POPUP_DESTROYED");
		}

		public int CellCount()
		{
			return _leagueDatas.Count;
		}

		public string GetCellPath(int index)
		{
			return CELL_LOCATION;
		}

		public void SetCell(int index, ScrollViewCell cell)
		{
			ArenaListCellController ArenaCell = cell.GetComponent<ArenaListCellController>();
			if (ArenaCell != null)
			{
				ArenaCell.Init(_leagueDatas[index], _currentLeague);
			}
		}

		public Vector2 GetCellSize(int index)
		{
			int count = _leagueDatas[index].CardUnlocks.Count;
			int rows = Mathf.CeilToInt((float)count / (float)_cellsPerRow);
			// Unlock cells wrap four per row, with spacing between rows. E.g. 5 unlocks give 2
			// rows; with the default 77 height and 5 spacing, y is 2*77 + 1*5 = 159, for a height
			// of 410 + 159 + 20 = 589. With no unlocks, rows is 0 and y is minus one spacing.
			float y = (rows * _unlocksCellHeight) + ((rows - 1) * _UnlocksCellYSpacing);
			return new Vector2(_cellStartWidth, _cellStartHeight + y + _CellBottomMargin);
		}
	}
}
