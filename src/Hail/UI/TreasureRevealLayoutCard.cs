/*
 * Card variant of the treasure layout. Init resolves the player's card, or builds a placeholder
 * when the card manager has no cards. It shows the card's rarity, level and card view, and sets
 * the progress bar to StartCount. The reveal override animates the bar from StartCount to EndCount
 * against the duplicates needed for the next level, switching the bar state once that threshold is
 * crossed. The skip overrides stop these coroutines and jump to the idle clip or to the final bar
 * state.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UI;
using static GameplayCommon;
using BELNEZA.Keystone.Services;
using System.Collections;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public sealed class TreasureRevealLayoutCard : TreasureRevealLayoutBase
	{
		[SerializeField] private TMPro.TextMeshProUGUI _LevelText;
		[SerializeField] private LoadoutSlotProgressBarController _ProgressBar;

		private UICharacterCardView _characterCard;
		private UserCard _card;

		public TreasureRevealLayoutCard()
		{
		}

		[SerializeField] private float _TotalBarAnimationTime = 1f;

		/// <summary>
		/// The card rarity drives the idle, fly-end and fly effect choice; the result is 0 until
		/// Init has set the card.
		/// </summary>
		public override int GetFxId()
		{
			if (_card != null) {
				return _card.Model.Rarity;
			} else {
				return 0;
			}
		}

		public override void Init(Config layoutConfig)
		{
			// Without card data, a placeholder at level 1 is built from the drop and treated as
			// new, so the card view shows the unlocked text.
			UserCard userCard = new UserCard();
			bool isNewCard = false;
			if(CardManager.Instance != null && CardManager.Instance.Cards != null){
				userCard = CardManager.Instance.GetUserCardById(layoutConfig.Treasure.GetID());
				isNewCard = CardManager.Instance.IsNewCard (userCard.ID);
			}else{
				userCard.ID = layoutConfig.Treasure.GetID ();
				userCard.Accumulated = layoutConfig.Treasure.GetQuantity ();
				userCard.Level = 1;
				isNewCard = true;
			}
			// Set before base.Init because SetFxIds calls GetFxId, which reads this field.
			_card = userCard;

			base.Init(layoutConfig);

			var levelS = LocalizationProvider.Localize("ID_CARD_SLOT_LEVEL");
			var rarity = UICardUtility.GetLocalizedRarity(GetRarity());
			SetText(_CardTypeText, rarity + " " + LocalizationProvider.Localize("ID_CARD_SLOT_CARD"));
			SetText(_LevelText, levelS + " " + userCard.Level);

			// The bar starts at the count the player had before this drop; PlayAnimation then
			// moves it to EndCount.
			SetupBar(userCard, _config.StartCount);

			if (!GameDataNull ()) {
				SetupCard (userCard.Model.Icon, userCard.Model.Cost, userCard.Model.RarityType, layoutConfig.Treasure.GetQuantity(), isNewCard);
			} else {
				// Without game data the card view gets the drop's own icon with a fixed cost and
				// rarity.
				SetupCard (layoutConfig.Treasure.GetIcon(), 2, RarityTypes.Rare, layoutConfig.Treasure.GetQuantity(), isNewCard);
			}
		}

		private bool GameDataNull()
		{
			if(GamedataProvider == null){
				return true;
			}
			return false;
		}

		private RarityTypes GetRarity()
		{
			if (!GameDataNull()) {
				return _card.Model.RarityType;
			} else {
				return RarityTypes.Common;
			}
		}

		private void SetupCard(string iconName, int cost, RarityTypes rarity, int amount, bool unlocked = false)
		{
			if(_characterCard == null){
				_characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/CharacterCard");
				((Component)_characterCard).transform.SetParent(((Component)_CardContainer).transform, false);
			}
			UICharacterCardView.CharConfig cardConfig = new UICharacterCardView.CharConfig();
			cardConfig.SpritePath = iconName;
			cardConfig.Cost = cost;
			cardConfig.Rarity = (int)rarity;
			cardConfig.State = UICharacterCardView.State.ACTIVE;
			cardConfig.SmallText = string.Empty;
			// A new card shows the unlocked text; otherwise the view shows the drop amount, for
			// example +3.
			cardConfig.MainText = unlocked ? LocalizationProvider.Localize("ID_CARD_SLOT_UNLOCKED") : "+"+amount;
			cardConfig.MainTextColor = UIColorsHelper.GetRarityColor(rarity).TextColor;
			cardConfig.LabelColor = UIColorsHelper.GetRarityColor(rarity).SecondaryColor;
			cardConfig.ShowLabel = true;

			_characterCard.SetConfig(cardConfig);
		}

		private void SetupBar(UserCard card, int amount)
		{
			if (!GameDataNull()) {
				int maxLevel = GamedataProvider.Gamedata.CardLevelRequirements.MaxLevelForRarity (card.Model.RarityType);
				int requiredAmount = GamedataProvider.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel (card.Level + 1, card.Model.RarityType);
				int cost = GamedataProvider.Gamedata.CardCostRequirements.RequiredSoftCurrencyForLevel (card.Level + 1, card.Model.RarityType);
				var userServ = ServiceLocator.Get<IUserStatProvider> ();
				int userCurrecy = (int)userServ.UserStat.SoftCurrency;
				SetBarState (card.Level, maxLevel, amount, requiredAmount, cost, userCurrecy);
			} else {
				SetBarState (card.Level, 10, amount, 10, 100, 1000);
			}
		}

		/// <summary>
		/// The state is Max at or above the max level. Below it, the card is upgradable once
		/// accumulated reaches required, looping when the player can also pay the cost; otherwise
		/// the state stays idle. Example: level 3 of 10, 12 of 10 duplicates, and cost 500 with 400
		/// currency gives Upgradable.
		/// </summary>
		private void SetBarState(int currentLevel, int maxLevel, int accumulated, int required, int cost, int userCurrency)
		{
			LoadoutSlotProgressBarController.BarState barState = LoadoutSlotProgressBarController.BarState.Idle;

			if (currentLevel >= maxLevel)
			{
				barState = LoadoutSlotProgressBarController.BarState.Max;
			}
			else if (accumulated >= required)
			{
				if (userCurrency >= cost)
				{
					barState = LoadoutSlotProgressBarController.BarState.UpgradableLoop;
				}
				else
				{
					barState = LoadoutSlotProgressBarController.BarState.Upgradable;
				}
			}

			if (_ProgressBar != null)
			{
				_ProgressBar.Set(accumulated, required, barState);
			}
		}
			
		/// <summary>
		/// The required count is 10 by default, or the duplicates needed for the next level from
		/// game data; the method then waits for the bar animation to finish.
		/// </summary>
		protected override IEnumerator PlayAnimation(System.Action onComplete)
		{
			int required = 10;
			if (!GameDataNull () && GamedataProvider.Gamedata.CardLevelRequirements != null) {
				required = GamedataProvider.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel (_card.Level + 1, _card.Model.RarityType);
			}

			bool done = false;
			PlayBarAnimation (_config.StartCount, _config.EndCount, required, delegate() {
				done = true;
			});

			while(!done)
			{
				yield return null;
			}

			if(onComplete != null)
			{
				onComplete();
			}
		}


		private void PlayBarAnimation(int current, int target, int required, System.Action onComplete)
		{
			StartCoroutine(BarAddAnimation(current, target, required, onComplete));
		}

		/// <summary>
		/// The bar's own animation fills toward target over _TotalBarAnimationTime while this loop
		/// rewrites the label with the lerped integer count. Example: 9 to 12 with 10 required over
		/// 1 second gives a count of 10 at 0.5 s. The label then reads 10/10, and if the bar state
		/// is None or Max, SetupBar recomputes the state for 10. After the loop it still waits for
		/// the bar's callback.
		/// </summary>
		private IEnumerator BarAddAnimation(int current, int target, int required, System.Action onComplete)
		{
			bool animDone = false;
			int currentAmount = current;
			int lastAmount = current;
			float time = 0f;
			_ProgressBar.Animate(target, required, LoadoutSlotProgressBarController.BarState.None, delegate() {
				animDone = true;
			}, _TotalBarAnimationTime);
			// Loops while time is at or below the total, so on the last pass t is at or past 1 and
			// Mathf.Lerp, which clamps t, yields target.
			while(time <= _TotalBarAnimationTime)
			{
				time += Time.deltaTime;
				currentAmount = (int)Mathf.Lerp(current, target, time / _TotalBarAnimationTime);
				if(currentAmount != lastAmount)
				{
					_ProgressBar.SetText(currentAmount + "/" + required);
					if(currentAmount >= required)
					{
						if(_ProgressBar.State == LoadoutSlotProgressBarController.BarState.None
						   || _ProgressBar.State == LoadoutSlotProgressBarController.BarState.Max)
						{
							SetupBar (_card, currentAmount);
						}
					}
				}
				lastAmount = currentAmount;
				yield return null;
			}

			while(!animDone)
			{
				yield return null;
			}

			if(onComplete != null)
			{
				onComplete();
			}
		}


		/// <summary>
		/// StopAllCoroutines ends any bar animation running on this layout before the idle clip
		/// plays.
		/// </summary>
		public override void SkipIntro (System.Action onComplete)
		{
			StopAllCoroutines ();
			PlayIdleAnim ();
			base.SkipIntro(onComplete);
		}

		/// <summary>
		/// Stops the running bar and label coroutines, then sets the bar straight to its final
		/// state for EndCount. The controller does not wait for the stopped coroutine's callback.
		/// </summary>
		public override void SkipReveal (System.Action onComplete)
		{
			StopAllCoroutines ();
			_ProgressBar.Stop ();
			SetupBar (_card, _config.EndCount);
			base.SkipReveal (onComplete);
		}
	}
}
