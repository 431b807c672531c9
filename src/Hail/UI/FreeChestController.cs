/*
 * Runs the hub's free-chest button. Refresh reads the first free-chest product and shows one of
 * two views: a cooldown timer that calls Refresh again at expiry, or a ready view with one lit
 * icon per token. A click normally buys the chest. Once the used count reaches a gamedata limit,
 * an upgrade popup first offers a server upgrade, and denying it buys the plain chest. A
 * successful purchase opens the treasure reveal with the drops and refreshes the button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using BELNEZA.Keystone.UI;
using BELNEZA.Client;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public class FreeChestController : UIMonoBehaviour
	{
		private const string ANIM_COOLDOWN = "BtnFreeChestCooldown";
		private const string ANIM_CHESTS_READY_PREFIX = "BtnFreeChestOpen0";

		[SerializeField]
		private TimerWidgetController _TimerController;
		[SerializeField]
		private GameObject _OpenText;
		[SerializeField]
		private Animation _ChestsAnim;
		[SerializeField]
		private List<Image> _ChestImages;

		private string _chestId = string.Empty;
		private Product _freeChest;
		private OpenGlobalTooltipComponent _tooltipComponent;

		void Start()
		{
			_tooltipComponent = GetComponent<OpenGlobalTooltipComponent>();
			Refresh();
		}

		public void Refresh()
		{
			if (ProductsManager.Instance == null)
			{
				return;
			}

			var free_chests = ProductsManager.Instance.FilterByCategory(ProductsManager.ProductCategory.FREE_CHEST);
			// With no free-chest product, only the cooldown clip is shown.
			if (free_chests != null && free_chests.Count <= 0)
			{
				_ChestsAnim.Play(ANIM_COOLDOWN);
				return;
			}

			_freeChest = free_chests[0];

			bool shouldBeActive = false;
			// A token expiry still in the future means the chests are cooling down.
			if (_freeChest.Tokens != null && _freeChest.Tokens.ExpiresAt > ClientManager.Instance.GetUTCTime())
			{
				_TimerController.gameObject.SetActive(true);
				// The timer calls Refresh when it reaches the expiry time, which switches the
				// button to the ready view.
				_TimerController.Init(_freeChest.Tokens.ExpiresAt, Refresh);
				_OpenText.gameObject.SetActive(false);

				_ChestsAnim.Play(ANIM_COOLDOWN);
				
				for (int i = 0; i < _ChestImages.Count; i++)
				{
					_ChestImages[i].sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_free_chest_off");

					// Icons past the product's maximum free tokens are hidden; e.g. 3 images and a
					// maximum of 2 show two.
					if (i < _freeChest.Tokens.MaxFreeTokens)
					{
						_ChestImages[i].gameObject.SetActive(true);
					}
					else
					{
						_ChestImages[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				// When Total is zero or less, Count is set to 1 before Total is used to pick the
				// ready clip.
				if (_freeChest.Tokens.Total <= 0)
				{
					_freeChest.Tokens.Count = 1;
				}
				_TimerController.gameObject.SetActive(false);
				_OpenText.gameObject.SetActive(true);

				// The clip name ends in the token total; e.g. a total of 2 plays the prefix
				// followed by 2.
				_ChestsAnim.Play(ANIM_CHESTS_READY_PREFIX + _freeChest.Tokens.Total);

				for (int i = 0; i < _ChestImages.Count; i++)
				{
					if (i < _freeChest.Tokens.Total)
					{
						_ChestImages[i].sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_free_chest_on");
					}
					else
					{
						_ChestImages[i].sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_free_chest_off");
					}

					if (i < _freeChest.Tokens.MaxFreeTokens)
					{
						_ChestImages[i].gameObject.SetActive(true);
					}
					else
					{
						_ChestImages[i].gameObject.SetActive(false);
					}
				}

				shouldBeActive = true;
			}

			if (_tooltipComponent != null)
			{
				// The tooltip is enabled only in the cooldown view.
				_tooltipComponent.ToggleActive(!shouldBeActive);
			}
		}

		public void OnClick()
		{
			// Clicks do nothing while the product reports no tokens.
			if(_freeChest != null && _freeChest.Tokens != null && _freeChest.Tokens.Total <= 0)
			{
				return;
			}

			_chestId = string.Empty;

			// Once the used count reaches this limit (3 is passed as the default), the upgrade
			// popup is shown instead of buying at once.
			int currentUsageCount = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("fyber_upgrade_total_used_count", 3);
			if (_freeChest != null && _freeChest.Tokens != null && _freeChest.Tokens.TotalUsedCount >= currentUsageCount)
			{
				var upgradePopup = WindowsManager.Open<FreeChestUpgradePopupController>("Hail/2.0_MainHub/2.2.1.1_FreeChestUpgrade", UILayer.POPUP);
				upgradePopup.Init(() =>
				{
					// On accept, the server upgrade runs first. On error the popup just closes; on
					// success the upgrade product id is recorded, the purchase runs, and then the
					// popup closes.
					CallUpgradeFreeChest((err) =>
					{
						if(err != null)
						{
							upgradePopup.Close();
							return;
						}

						_chestId = GamedataProvider.Gamedata.Constants.GetStringConstant("fyber_upgrade_product");

						CallBuyProduct();
						upgradePopup.Close();
					});
				}, CallBuyProduct);
			}
			else
			{
				CallBuyProduct();
			}
		}

		private void CallUpgradeFreeChest(Action<ResponseError> callback)
		{
			WindowsManager.ShowLoading(LoadingViewType.SERVER);
			ProductsManager.Instance.RequestFreeChestUpgrade((err, drop) =>
			{
				WindowsManager.HideLoading(LoadingViewType.SERVER);
				if(callback != null)
				{
					callback(err);
				}
			});
		}

		private void CallBuyProduct()
		{
			WindowsManager.ShowLoading(LoadingViewType.SERVER);
			ProductsManager.Instance.BuyProduct(_freeChest, (err, res) =>
			{
				WindowsManager.HideLoading(LoadingViewType.SERVER);
				if (err != null)
				{
					return;
				}

				List<TreasureRevealController.TreasureConfig> treasures = new List<TreasureRevealController.TreasureConfig>();
				for (int i = 0; i < res.Drops.Count; i++)
				{
					var treasure = new TreasureRevealController.TreasureConfig(res.Drops[i]);
					treasures.Add(treasure);
				}

				var config = new TreasureRevealController.TreasureRevealConfig();

				config.Treasures = treasures;
				config.SortTreasures = true;

				// Only a purchase made after an upgrade passes a chest id to the reveal.
				if(!string.IsNullOrEmpty(_chestId))
				{
					config.ChestId = _chestId;
				}

				var revealController = WindowsManager.Open<TreasureRevealController>(
					"Hail/2.0_MainHub/2.2.2_ChestOpening", UILayer.POPUP, false);
				revealController.Init(config);
				Refresh();
			});
		}
	}
}
