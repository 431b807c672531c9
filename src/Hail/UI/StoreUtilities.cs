/*
 * Static helpers for the store UI: they show localized alert popups for purchase outcomes, buy
 * prism shop items with soft currency through ProductsManager, and work out price text, colour and
 * material style. The purchase methods compare the user's soft currency with the price. When it is
 * enough, they show the UI loading view, call the buy method, hide the view in its callback and
 * report the result through successCallback, with an error popup on failure. When it is short,
 * they open the upsell window and retry once it completes. UserCanBuy drives both GetPriceColor
 * and GetPriceMaterialStyle, so being unable to afford a product outranks its Active flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client;
using static BELNEZA.Client.Consumables;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UI;
using UnityEngine;

namespace Hail.UI
{

	public class StoreUtilities : MonoBehaviour
	{
		/// <summary>
		/// Shows the localized purchase confirmation alert using the shared global popup prefab on
		/// the POPUP layer.
		/// </summary>
		public static void ShowPurchaseConfirmation( global::UI.FXFlyingType fxType = global::UI.FXFlyingType.NONE )
		{
			Alert.Config popup = new Alert.Config		
			{
				Title = ServiceLocator.Get<ILocalizationProvider>().Localize("ID_4_PURCHASE_CONFIRMATION_TITLE"),
				Message = ServiceLocator.Get<ILocalizationProvider>().Localize("ID_4_PURCHASE_CONFIRMATION_BODY"),
				PrefabName = "Hail/0.0_Global/GlobalPopup",
				UILayer = UILayer.POPUP
			};
			Alert.Show(popup);
		}

		/// <summary>
		/// Builds the same confirmation alert as the overload above.
		/// </summary>
		public static void ShowPurchaseConfirmation( List<FXFlyingType> fxList )
		{
			Alert.Config popup = new Alert.Config
			{
				Title = ServiceLocator.Get<ILocalizationProvider>().Localize("ID_4_PURCHASE_CONFIRMATION_TITLE"),
				Message = ServiceLocator.Get<ILocalizationProvider>().Localize("ID_4_PURCHASE_CONFIRMATION_BODY"),
				PrefabName = "Hail/0.0_Global/GlobalPopup",
				UILayer = UILayer.POPUP
			};
			Alert.Show( popup );
		}

		/// <summary>
		/// Hides the UI loading view before choosing tokens. The exact string "Cancel" selects the
		/// cancel title and body, and any other value, null included, keeps the generic error
		/// tokens. Unlike the confirmation popups, no PrefabName is set here.
		/// </summary>
		public static void ShowPurchaseError(string error)
		{
			WindowsManager.HideLoading(LoadingViewType.UI);

			string titleToken = "ID_4_PURCHASE_ERROR_TITLE";
			string bodyToken = "ID_4_PURCHASE_ERROR_BODY";
			if (error == "Cancel")
			{
				titleToken = "ID_4_PURCHASE_CANCEL_TITLE";
				bodyToken = "ID_4_PURCHASE_CANCEL_BODY";
			}
			Alert.Config popup = new Alert.Config		
			{
				Title = ServiceLocator.Get<ILocalizationProvider>().Localize(titleToken),
				Message = ServiceLocator.Get<ILocalizationProvider>().Localize(bodyToken),
				UILayer = UILayer.POPUP
			};
			Alert.Show(popup);
		}

		/// <summary>
		/// Example: with 120 soft currency and a Price of 100, the buy request is sent. With 40,
		/// the upsell window opens with a cost of 100 and works out the shortfall itself.
		/// </summary>
		public static void OnPurchasePrism(PrismShopItem product, bool inStore, System.Action<bool> successCallback)
		{
			if (ServiceLocator.Get<IUserStatProvider>().UserStat.SoftCurrency >= product.Price)
			{
				WindowsManager.ShowLoading(LoadingViewType.UI);

				ProductsManager.Instance.BuyPrismShopItem(product, (err, shop) =>
				{
					WindowsManager.HideLoading(LoadingViewType.UI);

					// A null shop counts as failure even without an error. The message passed on
					// may be null, which leads to the generic error popup.
					if (err != null || shop == null)
					{
						ShowPurchaseError(err != null ? err.message : null);
						if (successCallback != null)
						{
							successCallback(false);
						}
						return;
					}

					if (successCallback != null)
					{
						successCallback(true);
					}
				});

			}
			else
			{
				UpsellPopupController upSell = WindowsManager.Open<UpsellPopupController>("Hail/4.0_Store/4.3_Upsell", UILayer.POPUP, false);
				upSell.Init(UpsellPopupController.UpsellState.UseOtherCurrency, inStore, product.Price,
					() =>
					{
						// The upsell controller runs this callback whenever it closes, whether or
						// not currency was bought, so the balance is checked again. If it is now
						// enough, the recursive call goes through the normal purchase path.
						// Otherwise the caller gets false.
						if (ServiceLocator.Get<IUserStatProvider>().UserStat.SoftCurrency >= product.Price)
						{
							OnPurchasePrism(product, inStore, successCallback);
						}
						else
						{
							if (successCallback != null)
							{
								successCallback(false);
							}
						}
					});
			}
		}

		/// <summary>
		/// Mirrors OnPurchasePrism but uses PriceMulti and BuyMultiplePrismShopItems. Here
		/// successCallback(false) runs before the error popup is shown.
		/// </summary>
		public static void OnPurchaseMultiplePrism(PrismShopItem product, bool inStore, System.Action<bool> successCallback)
		{
			if (ServiceLocator.Get<IUserStatProvider>().UserStat.SoftCurrency >= product.PriceMulti)
			{
				WindowsManager.ShowLoading(LoadingViewType.UI);

				ProductsManager.Instance.BuyMultiplePrismShopItems(product, (err, shop) =>
				{
					WindowsManager.HideLoading(LoadingViewType.UI);

					if (err != null || shop == null)
					{
						if (successCallback != null)
						{
							successCallback(false);
						}
						ShowPurchaseError(err != null ? err.message : null);
						return;
					}

					if (successCallback != null)
					{
						successCallback(true);
					}
				});

			}
			else
			{
				UpsellPopupController upSell = WindowsManager.Open<UpsellPopupController>("Hail/4.0_Store/4.3_Upsell", UILayer.POPUP, false);
				upSell.Init(UpsellPopupController.UpsellState.UseOtherCurrency, inStore, product.PriceMulti,
					() =>
					{
						if (ServiceLocator.Get<IUserStatProvider>().UserStat.SoftCurrency >= product.PriceMulti)
						{
							OnPurchaseMultiplePrism(product, inStore, successCallback);
						}
						else
						{
							if (successCallback != null)
							{
								successCallback(false);
							}
						}
					});
			}
		}

		/// <summary>
		/// Reads balances from ClientManager.Instance. Soft prices are compared with SoftCurrency
		/// and hard prices with TotalPremiumCurrency, while in-app purchases depend only on store
		/// availability. Any other type, PrismCurrency included, returns false.
		/// </summary>
		public static bool UserCanBuy(StoreProduct product)
		{
			switch (product.PriceType)
			{
				case Types.SoftCurrency:
					return ClientManager.Instance.UserStat.SoftCurrency >= product.Price;
				case Types.HardCurrency:
					return ClientManager.Instance.UserStat.TotalPremiumCurrency >= product.Price;
				case Types.InAppPurchase:
					return InAppPurchaseManager.InAppPurchaseAvailable();

			}

			return false;
		}

		/// <summary>
		/// The product name comes from the StoreProductView for product.Id, which is dereferenced
		/// directly, so a view must exist for that id. The single PURCHASE button runs onComplete.
		/// </summary>
		public static void PurchaseConfirmationPopup(StoreProduct product, System.Action onComplete)
		{
			string productName = StoreProductView.GetStoreProductViewForKey(product.Id).NameLoc;
			Alert.Config popup = new Alert.Config
			{
				Title = ServiceLocator.Get<ILocalizationProvider>().Localize("Confirm purchase"),
				Message = ServiceLocator.Get<ILocalizationProvider>().Localize("Are you sure you want to buy " + productName + "?"),
				PrefabName = "Hail/0.0_Global/GlobalPopup",
				UILayer = UILayer.POPUP,
				WindowActions = new List<System.Action>() { onComplete },
				ButtonInfo = new List<string>() { "PURCHASE" }
			};
			Alert.Show(popup);
		}


		/// <summary>
		/// Each currency type gets a TextMeshPro sprite tag from the "currency" sprite asset
		/// followed by the price: index 0 for soft, 2 for hard and 4 for prism. Example:
		/// SoftCurrency with Price 250 gives &lt;sprite="currency" index=0&gt;250. In-app products
		/// show the store's own price string.
		/// </summary>
		public static string FormatPrice(StoreProduct p)
		{
			string storePrice = p.Price.ToString();
			string formatedPrice = string.Empty;

			switch (p.PriceType)
			{
				case Types.SoftCurrency:
					formatedPrice = "<sprite=\"currency\" index=0>" + storePrice;
					break;
				case Types.HardCurrency:
					formatedPrice = "<sprite=\"currency\" index=2>" + storePrice;
					break;
				case Types.PrismCurrency:
					formatedPrice = "<sprite=\"currency\" index=4>" + storePrice;
					break;
				case Types.InAppPurchase:
					// An explicit cast lets null through but throws if ProductObj holds some other
					// type. If the product data or its info is missing, the text falls back to "?
					// " plus the raw price.
					Product productData = (Product)p.ProductObj;
					if (productData == null || productData.ProductInfo == null)
					{
						formatedPrice = "? " + p.Price;
					}
					else
					{
						formatedPrice = productData.ProductInfo.price;
					}
					break;
				default:
					formatedPrice = storePrice;
					break;
			}
			return formatedPrice;
		}

		/// <summary>
		/// This overload has no product to look up, so in-app prices are always shown as "? " plus
		/// the number. The float is formatted with the current culture.
		/// </summary>
		public static string FormatPrice(Types priceType, float price)
		{
			string storePrice = string.Empty;

			switch (priceType)
			{
				case Types.SoftCurrency:
					storePrice = "<sprite=\"currency\" index=0>" + price;  
					break;
				case Types.HardCurrency:
					storePrice = "<sprite=\"currency\" index=2>" + price;
					break;
				case Types.PrismCurrency:
					storePrice = "<sprite=\"currency\" index=4>" + price;
					break;
				case Types.InAppPurchase:
					storePrice = "? " + price;
					break;
				default:
					storePrice = price.ToString();
					break;
			}
			return storePrice;
		}

		public static Color GetPriceColor(StoreProduct product)
		{
			Color priceColor = Color.white;
			// The order sets the priority: unaffordable beats inactive, which beats the default.
			// The initial white is always overwritten.
			if (!UserCanBuy(product))
			{
				priceColor = UIColorsHelper.GetLowCurrencyPriceColor();
			}
			else if (!product.Active)
			{
				priceColor = UIColorsHelper.GetInactivePriceColor();
			}
			else
			{
				priceColor = UIColorsHelper.GetDefaultPriceColor();
			}
			return priceColor;
		}

		/// <summary>
		/// Uses the same priority as GetPriceColor. A product that is both affordable and active
		/// stays IDLE.
		/// </summary>
		public static MaterialPresetAnimation.MaterialStyles GetPriceMaterialStyle(StoreProduct product)
		{
			MaterialPresetAnimation.MaterialStyles priceMaterialStyle = MaterialPresetAnimation.MaterialStyles.IDLE;
			if (!UserCanBuy(product))
			{
				priceMaterialStyle = MaterialPresetAnimation.MaterialStyles.INVALID;
			}
			else if (!product.Active)
			{
				priceMaterialStyle = MaterialPresetAnimation.MaterialStyles.DISABLED;
			}
			return priceMaterialStyle;
		}
	}
}
