/*
 * Plays a level-up sequence for a card. Init shows the card at its old level with a full bar,
 * poses the intro clip, and asks CardManager to level the card up behind a loading view. On
 * success a coroutine steps through the card intro, bar drain, level-up glow, stats reveal and an
 * end pause. The intro, drain and glow stages end when their animation callback or a tap sets
 * _fastForward. The stats stage ends only on its own callback, and the end pause ends on a timer
 * or a tap. ChangeState clears _fastForward at each stage, so a tap skips only the current stage.
 * Close is ignored until _levelUpComplete is set, by either the finished sequence or a failed
 * level-up.
 */
namespace Hail.UI
{
	using UnityEngine;

	using System;
	using System.Collections;
	using System.Collections.Generic;

	using BELNEZA.Client;
	using BELNEZA.Client.Model;
	using BELNEZA.Events;
    using BELNEZA.Keystone;
	using TMPro;

	public class CardLevelUpScreenController : WindowController
	{
		private const string CLIP_LEVEL_UP_INTRO = "CardLevelUpIntro";
		private const string CLIP_LEVEL_UP_INTRO_FAST = "CardLevelUpIntroFast";
		private const string CLIP_LEVEL_UP_GLOW = "CardLevelUp";

		[SerializeField]
		private Animation _Animation = null;

		[SerializeField]
		private TextMeshProUGUI _UnitNameText = null;
		[SerializeField]
		private LoadoutSlotProgressBarController _ProgressBar = null;
		[SerializeField]
		private PulseTextController _BarText = null;

		[SerializeField]
		private UICharacterCardView _CardView = null;

		[SerializeField]
		private StatsDisplayController _StatsDisplay = null;

		/// <summary>
		/// Seconds the END stage waits before the sequence completes without a tap.
		/// </summary>
		private float _EndTimer = 1.0f;
		/// <summary>
		/// Seconds each stage waits after starting its animation before it starts polling for
		/// completion.
		/// </summary>
		private float _TapBuffer = 0.1f;
		/// <summary>
		/// Duration of both the bar's drain animation and its counting text.
		/// </summary>
		[SerializeField]
		private float _TotalBarAnimationTime = 1.0f;

		bool _levelUpComplete = false;
		bool _fastForward = false;

		Action _onComplete = null;

		private LevelUpAnimStates _state;

		private enum LevelUpAnimStates
		{
			IDLE,
			CARD_INTRO,
			DRAIN_BAR,
			LEVEL_UP,
			STATS,
			END
		}

		/// <summary>
		/// Set in Init when the progress bar has an audio bank id; gates the tick sound in
		/// PlayAudioProgress.
		/// </summary>
		private bool useAudioBank = false;

		#region Init

		public void Init(UserCard cardToUpgrade, Action onUpgradeComplete, Action onAnimationsComplete)
		{
			_onComplete = onAnimationsComplete;
			if(!string.IsNullOrEmpty(_ProgressBar.AudioBankId)) {
				useAudioBank = true;
			}

			// The copy keeps the pre-upgrade level for the card view and stats. After
			// LevelUpCard's callback, cardToUpgrade.Level is read as the new level.
			UserCard previousCard = UserCard.CopyCard(cardToUpgrade);
			int cardsRequired = GamedataManager.Instance.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(previousCard.Level + 1, cardToUpgrade.Model.RarityType);
			// Starts the bar full, at required out of required.
			_ProgressBar.Set(cardsRequired, cardsRequired, LoadoutSlotProgressBarController.BarState.UpgradableLoop);

			if (_UnitNameText != null)
			{
				_UnitNameText.text = cardToUpgrade.Model.GetLocalizedName();
			}

			UICharacterCardView.CharConfig charConfig = new UICharacterCardView.CharConfig();
            charConfig.SpritePath = previousCard.Model.Icon;
            charConfig.SpritePath = charConfig.SpritePath.Replace("pf_", string.Empty);
            charConfig.Cost = previousCard.Model.Cost;
			charConfig.Rarity = previousCard.Model.Rarity;
			charConfig.State = UICharacterCardView.State.ACTIVE;
			charConfig.SmallText = string.Empty;
			charConfig.MainText = LocalizationManager.Instance.Localize("ID_CARD_SLOT_LEVEL") + " " + (previousCard.Level);
			charConfig.MainTextColor = global::UI.UIColorsHelper.GetRarityColor(previousCard.Model.RarityType).TextColor;
			charConfig.LabelColor = global::UI.UIColorsHelper.GetRarityColor(previousCard.Model.RarityType).SecondaryColor;
			charConfig.ShowLabel = true;

			_CardView.SetConfig(charConfig);

			if (_Animation != null)
			{ 
				// Playing, sampling and stopping poses the card at the intro clip's first frame
				// before the sequence starts.
				_Animation.Play(CLIP_LEVEL_UP_INTRO);
				_Animation.Sample();
				_Animation.Stop();
			}

			WindowsManager.ShowLoading(LoadingViewType.UI);
			CardManager.Instance.LevelUpCard(cardToUpgrade, (error) =>
			{
				// The loading view is hidden and onUpgradeComplete runs whether or not the request
				// failed.
				WindowsManager.HideLoading(LoadingViewType.UI);
				if (onUpgradeComplete != null)
					onUpgradeComplete();
				if (error != null)
				{
					// On error the flag is set first so that Close is not ignored; the popup
					// closes at once and still runs the completion callback.
					_levelUpComplete = true;
					Close();
				}
				else
				{
					if (_StatsDisplay != null)
					{
						List<StatInfoUtility.IStatInfo> stats = StatInfoUtility.GetStatsForCard(previousCard.Model, previousCard.Level, false);

						_StatsDisplay.SetStats(previousCard.Model, previousCard.Level, 
							StatInfoUtility.StatsDisplayType.ALL, true, true, true, 
							"Hail/3.0_DeckManagement/StatWidget", false);
					}
					// The new level's requirement becomes the bar's target after the drain.
					int requiredDuplicatesForNextLevel = GamedataManager.Instance.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(cardToUpgrade.Level + 1, cardToUpgrade.Model.RarityType);
					InternalStartLevelUp(cardsRequired, cardToUpgrade.Level, requiredDuplicatesForNextLevel, cardToUpgrade.Model.RarityType);
				}
			});
		}
		#endregion

		#region Level Up animation handling
		public void InternalStartLevelUp(int requiredCards, int newLevel, int newRequired, GameplayCommon.RarityTypes rarity)
		{
			StartCoroutine(InternalStartLevelUpRoutine(requiredCards, newLevel, newRequired, rarity));
		}

		private IEnumerator InternalStartLevelUpRoutine(int requiredCards, int newLevel, int newRequired, GameplayCommon.RarityTypes rarity)
		{
			bool stopAnim = false;

			// ChangeState always returns false, so this also resets stopAnim for the new stage.
			stopAnim = ChangeState(LevelUpAnimStates.CARD_INTRO);
			AudioManager.Instance.PlayFromAudioBank("ui_card_levelup");
			PlayCardIntroAnimation(() =>
			{
				_fastForward = true;
			});
			yield return new WaitForSeconds(_TapBuffer);

			bool tempFlag = false;
			// Ends on the intro clip's callback or a tap; either way the fast intro clip is then
			// played.
			while (!stopAnim)
			{
				if (_fastForward)
				{
					stopAnim = true;
					FastForwardCardIntroAnimation(null);
				}
				yield return null;
			}



			stopAnim = ChangeState(LevelUpAnimStates.DRAIN_BAR);
			yield return null;
			// Drains from the old requirement down to 0.
			PlayBarDrainAnimation(requiredCards, requiredCards, () =>
			{
				_fastForward = true;
			});
			yield return new WaitForSeconds(_TapBuffer);

			// Yields before checking, so the bar is stopped at the earliest one frame after the
			// flag is set.
			while (!stopAnim)
			{
				yield return null;
				if (_fastForward)
				{
					stopAnim = true;
					_ProgressBar.Stop();
				}
			}

			_ProgressBar.Set(0, newRequired, LoadoutSlotProgressBarController.BarState.Idle);

			stopAnim = ChangeState(LevelUpAnimStates.LEVEL_UP);
			yield return null;
			PlayLevelUpAnimation(newLevel, () =>
			{
				_fastForward = true;
			});
			yield return new WaitForSeconds(_TapBuffer);
			while (!stopAnim)
			{
				if (_fastForward)
				{
					stopAnim = true;
				}
				yield return null;
			}

			// At max level for the rarity, the bar switches to its Max state with 0/0.
			if (newLevel >= GamedataManager.Instance.Gamedata.CardLevelRequirements.MaxLevelForRarity(rarity))
				_ProgressBar.Set(0, 0, LoadoutSlotProgressBarController.BarState.Max);
			else
				_ProgressBar.Set(0, newRequired, LoadoutSlotProgressBarController.BarState.Idle);

			// Click does not handle STATS, so taps don't end this stage; only the stats callback
			// setting stopAnim does.
			stopAnim = ChangeState(LevelUpAnimStates.STATS);
			yield return null;
			PlayStatsAnimation(() =>
			{
				stopAnim = true;
			}, true);
			yield return new WaitForSeconds(_TapBuffer);
			while (!stopAnim)
			{
				yield return null;
			}

			stopAnim = ChangeState(LevelUpAnimStates.END);
			yield return null;
			float timer = 0f;
			yield return new WaitForSeconds(_TapBuffer);
			// Example: with a 0.1 buffer and an _EndTimer of 1, the pause lasts about 1.1 seconds
			// unless tapped.
			while (!stopAnim)
			{
				timer += Time.deltaTime;
				if (timer >= _EndTimer || _fastForward)
				{
					stopAnim = true;
				}
				yield return null;
			}

			// Nothing closes the window here; this only lets a later Close take effect.
			_levelUpComplete = true;
		}

		private void PlayCardIntroAnimation(Action onComplete)
		{
			if (_Animation != null)
			{
				AudioManager.Instance.PlayFromAudioBank("ui_card_upgrade");
				StartCoroutine(_Animation.PlayWithCallback(CLIP_LEVEL_UP_INTRO, () =>
				{
					if (onComplete != null)
						onComplete();
				}));
			}
		}

		private void FastForwardCardIntroAnimation(Action onComplete = null)
		{
			if (_Animation != null)
			{
				StartCoroutine(_Animation.PlayWithCallback(CLIP_LEVEL_UP_INTRO_FAST, () =>
				{
					if (onComplete != null)
						onComplete();
				}));
			}
		}

		private void PlayBarDrainAnimation(int current, int required, Action onComplete)
		{
			StartCoroutine(BarDrainAnimation(current, required, onComplete));
		}

		/// <summary>
		/// Example: with a requirement of 10 and a 1 second duration, the text reads 5/10 at half a
		/// second, and a tick plays each time the text changes. A tap jumps time to the end; one
		/// more pass runs with time past the duration, so the text ends at 0/10. After the counter,
		/// the method waits for the bar's own Animate callback before reporting completion.
		/// </summary>
		private IEnumerator BarDrainAnimation(int current, int required, Action onComplete)
		{
			bool animDone = false;
			int currentAmount = required;
			string lastAmount = string.Empty;
			float time = 0f;
			_ProgressBar.Animate(0, required, LoadoutSlotProgressBarController.BarState.Idle, () => { animDone = true; }, _TotalBarAnimationTime);
			while (time <= _TotalBarAnimationTime)
			{
				if (_fastForward)
				{
					time = _TotalBarAnimationTime;
					animDone = true;
				}
				time += Time.deltaTime;
				currentAmount = (int)Mathf.Lerp(required, 0f, time / _TotalBarAnimationTime);
                _BarText.SetText(currentAmount + "/" + required, false);
				if (_BarText.Text != lastAmount)
				{
					PlayAudioProgress();
					lastAmount = _BarText.Text;
				}
				yield return null;
			}
			while (!animDone)
			{
				yield return null;
			}
			if (onComplete != null)
				onComplete();
		}

		private void PlayAudioProgress()
		{
			if (useAudioBank)
			{
				AudioManager.Instance.PlayFromAudioBank(_ProgressBar.AudioBankId);
			}
		}

		/// <summary>
		/// If _Animation is null no callback runs, so only a tap ends this stage.
		/// </summary>
		private void PlayLevelUpAnimation(int newLevel, Action onComplete)
		{
			if (_Animation != null)
			{
				_CardView.PulseText.SetText(LocalizationManager.Instance.Localize("ID_CARD_SLOT_LEVEL") + " " + newLevel);
				StartCoroutine(_Animation.PlayWithCallback(CLIP_LEVEL_UP_GLOW, () =>
				{
					if (onComplete != null)
						onComplete();
				}));
			}
		}

		private void PlayStatsAnimation(Action onComplete, bool skippable = false)
		{
			if (_StatsDisplay != null)
			{
				// Called with skippable true from the sequence; with no stats display assigned,
				// the callback runs at once so the stage cannot stall.
				_StatsDisplay.AnimatsStatsIn(onComplete, true, true, skippable);
			}
			else if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Ignored until the sequence or an error marks completion; the completion callback runs
		/// before the base close.
		/// </summary>
		public override void Close()
		{
			if (!_levelUpComplete)
			{
				return;
			}

			if (_onComplete != null)
			{
				_onComplete();
			}
			base.Close();
		}

		private void OnDestroy()
		{
			GameEventsManager.Instance.BroadcastMessage("ON_CARD_LEVEL_UP_DESTROYED");
		}

		bool ChangeState(LevelUpAnimStates state)
		{
			_state = state;
			_fastForward = false;

			return false;
		}
		#endregion

		/// <summary>
		/// Every state except STATS can be fast-forwarded by a tap.
		/// </summary>
		private void Click()
		{
			switch (_state)
			{
				case LevelUpAnimStates.IDLE:
				case LevelUpAnimStates.CARD_INTRO:
				case LevelUpAnimStates.DRAIN_BAR:
				case LevelUpAnimStates.LEVEL_UP:
				case LevelUpAnimStates.END:
					if (!_fastForward)
						_fastForward = true;
					break;
			}
		}

		private void Update()
		{
			// A touch counts on every frame a finger is down, not only the first, while the mouse
			// counts only on the press frame.
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
			{
				Click();
			}
		}
	}
}
