/*
 * Fills an arena info popup for one PvP league. Init writes the localized league and request
 * titles and builds a chest config for each chest product listed in a gamedata constant. It spawns
 * one chest widget per config, then fills the request and donate rows by rarity, the win reward
 * and its daily limit. Close shuts the current chest tooltip before the normal window close.
 */
using BELNEZA.Client.Gamedata;
using UnityEngine;
using System.Collections.Generic;
using static GameplayCommon;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;

namespace Hail.UI
{
	public class ArenaInfoPopupController : WindowController
	{
		[SerializeField] private TMPro.TextMeshProUGUI _LeagueNameText;
		[SerializeField] private TMPro.TextMeshProUGUI _RequestsTitleText;
		[SerializeField] private Transform _ChestsGroup;
		[SerializeField] private CardRarityAmountController[] _RequestQuantities;
		[SerializeField] private CardRarityAmountController[] _DonateQuantities;
		[SerializeField] private TMPro.TextMeshProUGUI _CurrencyRewardText;
        [SerializeField] private TMPro.TextMeshProUGUI _CurrencyRewardLimit;

		public void Init( PvpLeagueData leagueInfo)
		{
			_LeagueNameText.text = string.Format(LocalizationManager.Instance.Localize("ID_GLOBAL_LEAGUE_FORMAT"), leagueInfo.Number);
			_RequestsTitleText.text = string.Format( LocalizationManager.Instance.Localize("ID_2_3_2_REQUESTS"), leagueInfo.GuildRequestHours);

			List<ChestInfoButtonController.Config> chests = new List<ChestInfoButtonController.Config>();
			// The constant holds a JSON array of base chest IDs. If it deserializes to null, no
			// chest widgets are built, but the rest of Init still runs.
			string chestsString = GamedataProvider.Gamedata.Constants.GetStringConstant("league_info_chest_list");
			List<string> chestList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(chestsString);
			if (chestList != null)
			{
				List<Product> chestProducts = new List<Product>();
				for (int i = 0; i < chestList.Count; ++i)
				{
					// A product ID is the base ID, an underscore and the league number, e.g.
					// "chest_a" in league 3 becomes "chest_a_3". IDs with no matching product are
					// dropped.
					Product chestProduct = ProductsManager.Instance.GetProductById(chestList[i] + "_" + leagueInfo.Number);
                    if ( chestProduct != null)
                    {
						chestProducts.Add(chestProduct);	
                    }
				}

				IStoreProductViewsProvider storeProductViewsProvider = ServiceLocator.Get<IStoreProductViewsProvider>();
				for (int i = 0; i < chestProducts.Count; ++i)
				{
					ChestInfoButtonController.Config config = new ChestInfoButtonController.Config();
					config.League = leagueInfo.Number;

					ChestData chestData = ChestData.GetChestDataForProduct(chestProducts[i]);
					if (chestData != null)
					{
						config.Contents = chestData;
					}

					StoreProductView view = null;
					// The store's own view is preferred. A view built straight from the product is
					// used when there is no provider or the provider has no view for this ID.
					if (storeProductViewsProvider != null)
					{
						view = storeProductViewsProvider.GetViewForStoreProduct(chestProducts[i].ID);
					}
					if (view == null)
					{
						view = new StoreProductView(chestProducts[i]);
					}
					if (view != null)
					{
						config.Image = view.Image;
					}

					chests.Add(config);
				}
			}
			if (_ChestsGroup != null)
			{
				for (int i = 0; i < chests.Count; ++i)
				{
					// One widget prefab is loaded per config and parented with worldPositionStays
					// false, so it takes its place from the group's layout.
					ChestInfoButtonController chestWidget = UIPrefabsManager.Load<ChestInfoButtonController>("Hail/2.0_MainHub/ArenaChestWidget");
					chestWidget.Init(chests[i]);
					chestWidget.transform.SetParent(_ChestsGroup,false);
				}
			}

            if ( leagueInfo.GuildRequestAmounts != null)
            {
				// List index i is cast to RarityTypes, so amounts must be ordered by rarity. The
				// loop stops at the shorter of the controller array and the amount list; e.g. four
				// controllers and three amounts leave the fourth untouched. Null controllers are
				// skipped.
				for ( int i = 0; i < _RequestQuantities.Length; i++)
				{
                    if ( i >= leagueInfo.GuildRequestAmounts.Count)
                    {
						break;                        
                    }
					if( _RequestQuantities[i] != null)
					{
						_RequestQuantities[i].Init( (RarityTypes) i, leagueInfo.GuildRequestAmounts[i]);
					}
				}
            }
			

			// Donations follow the same index-to-rarity rule as requests.
			if ( leagueInfo.GuildDonateAmounts != null)
			{
				for ( int i = 0; i < _DonateQuantities.Length; i++)
				{
					if ( i >= leagueInfo.GuildDonateAmounts.Count)
					{
						break;                        
					}
					if( _DonateQuantities[i] != null)
					{
						_DonateQuantities[i].Init((RarityTypes) i, leagueInfo.GuildDonateAmounts[i]);
					}
				}
			}

			if( _CurrencyRewardText != null)
			{
				_CurrencyRewardText.text = string.Format( "<sprite=\"currency\" index={0}>", 0) +  leagueInfo.WinCurrencyReward;
			}

			if (_CurrencyRewardLimit != null)
			{
				// The daily limit constant is inserted as its raw string, without parsing.
				_CurrencyRewardLimit.text = string.Format(LocalizationProvider.Localize("ID_2_3_2_WIN_REWARD_LIMIT_FORMAT"), GamedataProvider.Gamedata.Constants.GetStringConstant("max_coin_reward_per_day"));
			}
        }

		public override void Close ()
		{
			ChestInfoTooltipController.CloseCurrentTooltip();
			base.Close ();
		}
	}
}
