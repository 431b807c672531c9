/*
 * Shows the player level-up window. Init broadcasts a level-up event, shows the old level,
 * disables the close button, starts the tower animation and sends a level_achieved analytics event
 * to Tune, and to Facebook when that SDK is initialized. AnimateRoutine reveals the first two
 * equipped towers as king and arena tower after configured delays. ChangeText switches the label
 * to the new level. The close button becomes usable when the window intro completes, and
 * destroying the window broadcasts a matching event.
 */
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using TMPro;
using TuneSDK;
using Facebook.Unity;

namespace Hail.UI
{
	public class PlayerLevelUpController : WindowController
	{
		//Level
		[SerializeField] private TextMeshProUGUI _LevelText;
		[SerializeField] private ButtonBaseController _CloseButton;

		// King Tower
		[SerializeField] private StatsDisplayController _StatsDisplayKing;

		// Arena Tower
		[SerializeField] private StatsDisplayController _StatsDisplayArena;

		[SerializeField] private CanvasGroup _CanvasGroupKing;
		[SerializeField] private CanvasGroup _CanvasGroupArena;
		[SerializeField] private CanvasGroup _CanvasGroupUnlocked;

		[SerializeField] private TextMeshProUGUI _ArenaTowerName;

		[SerializeField] private float UnlockGroupFadeInDelay = 1f;

		[SerializeField] private float KingTowerStartDelay = 1f;
		[SerializeField] private float KingTowerTitleFadeInDelay = 1f;
		[SerializeField] private float ArenaTowerStartDelay = 1f;
		[SerializeField] private float ArenaTowerTitleFadeInDelay = 1f;

		private bool _unlockGroup;

		private int _newLevel;

		public void Init(Config levelUpConfig)
		{
			if (levelUpConfig == null)
			{
				return;
			}

			// The broadcast happens before any view setup, as soon as a non-null config arrives.
			GameEventsManager.Instance.BroadcastMessage("PLAYER_LEVEL_UP");

			_newLevel = levelUpConfig.NewLevel;

			TMProExtension.Text(_LevelText, levelUpConfig.OldLevel.ToString());

			// The close button stays locked until OnWindowIntroComplete turns it back on.
			_CloseButton.Interactable = false;

			StartCoroutine(AnimateRoutine(levelUpConfig.OldLevel));

			// Analytics: post the level up event to Tune and FaceBook
			TuneEvent levelAchievedEvent = new TuneEvent("level_achieved");
			levelAchievedEvent.level = _newLevel;

			Tune.MeasureEvent(levelAchievedEvent);
			// Tune always gets the event; Facebook gets it only when its SDK is initialized, with
			// the level sent both as value and as a string parameter.
			if (FB.IsInitialized)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters[AppEventParameterName.Level] = _newLevel.ToString();
				FB.LogAppEvent(AppEventName.AchievedLevel, _newLevel, parameters);
			}
		}

		private IEnumerator AnimateRoutine(int oldLevel)
		{
			// Group
			if (_unlockGroup)
			{
				// Delay for group
				yield return new WaitForSeconds(UnlockGroupFadeInDelay);
			}

			// Towers
			List<UserCard> towers = CardManager.Instance.GetEquippedTowers();
			// With fewer than two equipped towers, the routine ends without revealing either tower
			// panel.
			if (towers.Count < 2)
			{
				yield break;
			}

			// The first equipped tower is shown as the king tower and the second as the arena
			// tower.
			UserCard kingTower = towers[0];
			UserCard arenaTower = towers[1];

			// King tower
			yield return new WaitForSeconds(KingTowerStartDelay);
			// Each panel waits its start delay, becomes visible with alpha 1 and plays its
			// Animation, then waits its title delay before filling stats. With the default
			// 1-second values, king stats appear at 2 s and arena stats at 4 s.
			_StatsDisplayKing.gameObject.GetComponent<CanvasGroup>().alpha = 1;
			_StatsDisplayKing.gameObject.GetComponent<Animation>().Play();
			yield return new WaitForSeconds(KingTowerTitleFadeInDelay);
			if (kingTower != null && _StatsDisplayKing != null)
			{
				_StatsDisplayKing.SetStats(
					kingTower.Model,
					kingTower.Level,
					StatInfoUtility.StatsDisplayType.ALL,
					true, true, true,
					"Hail/3.0_DeckManagement/StatWidget",
					true
				);
				_StatsDisplayKing.AnimatsStatsIn(null, true, true, false);
			}

			// Delay for arena tower
			yield return new WaitForSeconds(ArenaTowerStartDelay);
			_StatsDisplayArena.gameObject.GetComponent<CanvasGroup>().alpha = 1;
			_StatsDisplayArena.gameObject.GetComponent<Animation>().Play();
			yield return new WaitForSeconds(ArenaTowerTitleFadeInDelay);
			if (arenaTower != null)
			{
				if (_ArenaTowerName != null)
				{
					// The arena tower name is only written when the tower exists.
					_ArenaTowerName.text = arenaTower.Model.GetLocalizedName();
				}
				if (_StatsDisplayArena != null)
				{
					_StatsDisplayArena.SetStats(
						arenaTower.Model,
						arenaTower.Level,
						StatInfoUtility.StatsDisplayType.ALL,
						true, true, true,
						"Hail/3.0_DeckManagement/StatWidget",
						true
					);
					_StatsDisplayArena.AnimatsStatsIn(null, true, true, false);
				}
			}
			yield return null;
		}

		private void Update()
		{
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
			{
				Click();
			}
		}

		private void Click()
		{
		}

		private void OnDestroy()
		{
			GameEventsManager.Instance.BroadcastMessage("ON_PLAYER_LEVEL_UP_DESTROYED");
		}

		protected override void OnWindowIntroComplete()
		{
			base.OnWindowIntroComplete();
			// Re-enables the button that Init disabled, so the window can only be closed after its
			// intro.
			_CloseButton.Interactable = true;
		}

		public void ChangeText()
		{
			// Shows _newLevel, which Init sets; before Init runs, this shows 0.
			TMProExtension.Text(_LevelText, _newLevel.ToString());
		}

		/// <summary>
		/// Holds the level before and after the level-up; OldLevel is shown first and NewLevel
		/// after ChangeText.
		/// </summary>
		public class Config
		{
			public int OldLevel;
			public int NewLevel;
		}
	}
}
