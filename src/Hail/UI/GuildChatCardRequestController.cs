/*
 * Drives one guild-chat cell that shows a card donation request. It draws the requested card, the
 * donation progress and the local copy count, and decides whether the donate button works. Refresh
 * recomputes that state from the shared ChatMessage, game data and the guild service, and stores
 * the reason donating is blocked in _donationLimitError. OnClickDonate reads that reason, sends
 * the donation, copies the server reply into the message and broadcasts ON_CARD_DONATED. Every
 * enabled cell of this kind hears that event and answers with Refresh. Rewards then fly to the top
 * bar, followed by a level-up popup if the level rose.
 */
using UnityEngine;
using System.Collections;
using BELNEZA.Keystone.UI;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using TMPro;
using Hail.UI;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone;
using UI;
using BELNEZA.Keystone.Services;

namespace Hail.UI
{
	public class GuildChatCardRequestController : GuildChatCellBaseController
	{
		/// <summary>
		/// Why donating is blocked. Each name other than None, upper-cased, ends a localization key
		/// for the callout; for example, DailyMax gives ID_DONATION_CALLOUT_LIMIT_DAILYMAX.
		/// </summary>
		public enum DonationLimitError
		{
			None,
			Complete,
			DailyMax,
			RequestMax,
			NoCards,
			Self
		}

		[SerializeField]
		private TextMeshProUGUI _InventoryCount;

		[SerializeField]
		private ButtonBaseController _DonateButton;

		[SerializeField]
		private ProgressBarController _DonateProgressBar;
		
		[SerializeField]
		private UICharacterCardView _CardViewController;
		
		/// <summary>
		/// Set by Refresh; it stays None only when all of Refresh's checks pass.
		/// </summary>
		private DonationLimitError _donationLimitError;

        /// <summary>
        /// Added to the XP effect's start position so the soft currency effect starts beside it
        /// rather than on top of it.
        /// </summary>
        [SerializeField]
        private Vector3 _OffsetSoftCurrFX = new Vector3(0.3f, -0.15f, 0f);
		
		public override void Init (ChatMessage message)
		{
			base.Init (message);

			Refresh();
		}

		public void OnClickDonate()
		{
			// A disabled button is kept interactable, so blocked clicks land here and show the
			// reason instead of doing nothing.
			if(_donationLimitError != DonationLimitError.None)
			{
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_DONATION_CALLOUT_LIMIT_" + _donationLimitError.ToString().ToUpper()) , GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
				return;
			}

			if(_message.From.Equals(ClientManager.Instance.User.Nickname))
			{
				return;
			}
			
			WindowsManager.ShowLoading(LoadingViewType.SERVER);

            // The level is read before the request so it can be compared with the level after the
            // reply to detect a level-up.
            int oldPlayerLevel = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Level;

            // Top bar updates stay locked while the request runs, and each branch of the reply
            // below unlocks them again.
            GlobalTopBarController.LockUpdates(true);

			ClientManager.Instance.GuildService.SendDonation(_message.Timestamp, (ResponseError err, ChatMessage msg) => 
			{
				WindowsManager.HideLoading(LoadingViewType.SERVER);
				if(err != null)
				{
                    GlobalTopBarController.LockUpdates(false);
                    GlobalTopBarController.UpdateValues();
					return;
				}
				
				// Copies the server's updated state into the shared message, so later Refresh
				// calls see the new counters.
				_message.CopyMessage(msg);
				
				UserCard donationCard = null;
				if(_message != null && _message.Payload != null)
				{
					donationCard = _message.Payload.GetDonationItemCard();
				}
				
				if(donationCard != null)
				{
					// Send to HUD
					GameEventsManager.Instance.BroadcastMessage("ON_CARD_DONATED", donationCard.ID);
					
					int cardRarity = _message.Payload.GetDonationItemCard().Model.Rarity;
                    // The rewards shown are looked up by the donated card's rarity in the donation
                    // rewards game data.
                    int xpReward = GamedataManager.Instance.Gamedata.DonationRewards.GetXpRewardForRarity(cardRarity);
                    int currencyReward = GamedataManager.Instance.Gamedata.DonationRewards.GetCurrencyRewardForRarity(cardRarity);

                    GlobalTopBarController.LockUpdates(false);

                    // Check for level up
                    int newPlayerLevel = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Level;

                    // The level-up popup is passed as the reward effects' callback, so it appears
                    // after they finish. It only shows if the level grew, for example 7 before and
                    // 8 after.
                    ShowDonationRewardsGained(currencyReward, xpReward, () => 
                    {
                        if(newPlayerLevel > oldPlayerLevel)
                        {
                            ShowPlayerLevelUp(oldPlayerLevel, newPlayerLevel);
                        }
                    });
				}
				else
				{
                    // The reply carries no donated card, so the effects are skipped and the top
                    // bar is only unlocked and refreshed.
                    GlobalTopBarController.LockUpdates(false);
                    GlobalTopBarController.UpdateValues();
				}
			});
		}

		private void OnCardDonated(object cardId)
		{
			Refresh();
		}
		
		private void Refresh()
		{
			// Each failing check below overwrites _donationLimitError, so the last one wins. Self
			// beats NoCards, which beats RequestMax, then Complete, then DailyMax.
			bool enableDonate = true;
			
			ChatMessagePayload payload = _message.Payload;
			
			// Get current player league limit
			int maxLimit = GamedataProvider.Gamedata.PvpLeaguesData.GetPlayerLeague().GuildMaxDailyDonationsAmount;
			int currentDailyDonations = ClientManager.Instance.GuildService.DailyDonations;
			// Check for daily limit (player donations)
			if(currentDailyDonations >= maxLimit)
			{
				enableDonate = false;
				_donationLimitError = DonationLimitError.DailyMax;
			}
			
			// Check if request has been completed
			int currentDonations = _message.StatusCounter;
			int maxDonations = payload.DonationMax;
			
			float donationProgress = 0;
			
			if(maxDonations > 0)
			{
				// For example, 2 of 5 donations gives 0.4 and the label 2/5. With a max of 0 the
				// bar stays empty and the next check marks the request Complete.
				donationProgress = (float)currentDonations / (float)maxDonations;
			}
			
			_DonateProgressBar.Set(donationProgress, currentDonations + "/" + maxDonations);
			
			if(currentDonations >= maxDonations)
			{
				// Already reached max donations
				// Just enough that this way we cannot send more donations
				enableDonate = false;
				_donationLimitError = DonationLimitError.Complete;
			}

			if(_message.HasReachedMaxDonations())
			{
				enableDonate = false;
				_donationLimitError = DonationLimitError.RequestMax;
			}
			
			// Check for item cards
			UserCard donationCard = payload.GetDonationItemCard();
			CardModel cardModel = null;
			
			if(donationCard != null)
			{
				// get the model
				cardModel = donationCard.Model;
				
				// Accumulated is the local copy count shown next to the card; zero or below blocks
				// donating.
				int count = donationCard.Accumulated;
				
				if(count <= 0)
				{
					enableDonate = false;
					_donationLimitError = DonationLimitError.NoCards;
				}
				
				_InventoryCount.text = count.ToString();
			}
			else
			{
				// Without a user card, the model is found in game data by the payload's item id so
				// the card can still be drawn, and donating is blocked.
				cardModel = GamedataManager.Instance.Gamedata.Cards.FindByPK(payload.ItemId);
				_InventoryCount.text = "0";
				enableDonate = false;
				_donationLimitError = DonationLimitError.NoCards;
				
				if(cardModel == null)
				{
					return;
				}
			}
			
			UICharacterCardView.CharConfig cardViewConfig = new UICharacterCardView.CharConfig();
			cardViewConfig.SpritePath = cardModel.Icon;
			// Every pf_ in the icon path is removed before it is used as the sprite path.
			cardViewConfig.SpritePath = cardViewConfig.SpritePath.Replace("pf_", string.Empty);
			cardViewConfig.Cost = cardModel.Cost;
			cardViewConfig.State = UICharacterCardView.State.ACTIVE;
			cardViewConfig.Rarity = cardModel.Rarity;
			cardViewConfig.SmallText = string.Empty;
			cardViewConfig.MainText = string.Empty;
			cardViewConfig.ShowLabel = false;

			_CardViewController.SetConfig(cardViewConfig);
			
			// pon no puedes autodonarte
			if(_message.From.Equals(ClientManager.Instance.User.Nickname))
			{
				enableDonate = false;
				_donationLimitError = DonationLimitError.Self;
			}
			
			if(!enableDonate)
			{
				_DonateButton.SetState(ButtonState.DISABLED, true);
				// Left clickable while disabled so OnClickDonate can still show the limit callout.
				_DonateButton.Interactable = true;
			}
			else
			{
				_DonateButton.SetState(ButtonState.ACTIVE, true);
				// The reason is reset only here, so a reason from an earlier Refresh never lingers
				// once all checks pass.
				_donationLimitError = DonationLimitError.None;
			}
		}
		
		private void OnEnable()
		{
			// Both listeners exist only while the cell is enabled; OnDisable removes them, so
			// hidden cells do not refresh.
			GameEventsManager.Instance.RegisterListener("ON_CARD_DONATED", OnCardDonated);
			GameEventsManager.Instance.RegisterListener("ON_CARD_COLLECTION_UPDATED", Refresh);
		}
		
		private void OnDisable()
		{
			GameEventsManager.Instance.UnregisterListener("ON_CARD_DONATED", OnCardDonated);
			GameEventsManager.Instance.UnregisterListener("ON_CARD_COLLECTION_UPDATED", Refresh);
		}

		private void ShowDonationRewardsGained(int currency, int xp, System.Action callback)
		{
			// With no currency reward nothing is animated, not even XP. The top bar is simply
			// unlocked and refreshed, then the callback runs.
			if(currency > 0)
			{
                // Start with xp
                Vector3 pos = _CardViewController == null ? transform.position : _CardViewController.transform.position;
                // XP flies first, from the card view or from this cell if there is none. After 0.1
                // s, currency flies from a point shifted by _OffsetSoftCurrFX, and the callback
                // runs when that flight ends.
                GlobalTopBarController.PlayCurrencyFlySequence(xp, 
                    global::UI.UIColorsHelper.GetCurrencyColor(Types.TeamXP, Color.white), 
                    pos, 
                    GlobalTopBarController.FXStatType.Xp);

                //anade peque?o offset
                pos += _OffsetSoftCurrFX;

                StartCoroutine(RunActionAfterTime(0.1f, () => 
                {
                    // Play currency
                    // when finsihed, call the callback
                    GlobalTopBarController.PlayCurrencyFlySequence(currency, 
                        global::UI.UIColorsHelper.GetCurrencyColor(Types.SoftCurrency, Color.white), 
                        pos, 
                        GlobalTopBarController.FXStatType.SoftCurrency, 
                        () => 
                        {
						if(callback != null)
						{
							callback();
						}
                    });
                }));
			}
			else
			{
                GlobalTopBarController.LockUpdates(false);
				GlobalTopBarController.UpdateValues();
				if(callback != null)
				{
					callback();
				}
			}
		}

        private IEnumerator RunActionAfterTime(float t, System.Action action)
        {
            // WaitForSeconds uses scaled time, so a zero time scale delays the action.
            yield return new WaitForSeconds(t);
            if(action != null)
            {
                action();
            }
        }
	    
        private void ShowPlayerLevelUp(int oldLevel, int newLevel)
        {
            // The level-up is queued on the overlay-layer HUD; if no HUD is found there, no
            // level-up is shown.
            GlobalHudController wc = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY);

            if (wc != null)
            {
                wc.AddLevelUpConfig(new PlayerLevelUpController.Config{OldLevel = oldLevel, NewLevel = newLevel});
            }
            
        }


	}
}
