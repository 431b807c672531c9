/*
 * A panel offers to cover a soft-currency shortfall with premium currency. SetUpPopup fills in the
 * title, a description showing the missing amount, and a button label with the premium cost, and
 * marks the button text INVALID when the premium balance is too low. On a click, the shortfall is
 * converted with the game's conversion constant. If the user can afford it, PurchaseEssence buys
 * the soft amount and, on success, the controller finishes the upsell. Otherwise the controller
 * switches to the go-to-store panel and this panel hides.
 */
using UnityEngine;
using BELNEZA.Client;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone.Services;
using UI;


namespace Hail.UI
{
	public class UpsellCurrencyPopup : UpsellPopup
	{
		protected override void SetUpPopup()
		{
			if (TitleText != null)
			{
				TitleText.text = LocalizationProvider.Localize("ID_4_3_UPSELL_BUY_SOFT_TITLE");
			}

			if (DialogueText != null)
			{
				string currency = string.Empty;
				// Only SoftCurrency gets a sprite tag; any other type leaves the currency string
				// empty.
				switch (_currencyMissing)
				{
					case Types.SoftCurrency:
						currency = string.Format("<sprite=\"currency\" index={0}>", 0);
						break;
				}
				DialogueText.text = string.Format(LocalizationProvider.Localize("ID_4_3_UPSELL_BUY_SOFT_DESC"), currency, _amountMissing);
			}

			if (Button != null)
			{
				string currency = string.Format("<sprite=\"currency\" index={0}>", 2);
				string buttonText = LocalizationProvider.Localize("ID_BUTTON_USE");
				int premiumCurrencyNeeded = ConvertToHardCurrency(_currencyMissing, _amountMissing);
				Button.SetText(string.Format("{0} {1} {2}", buttonText, currency, premiumCurrencyNeeded));

				if (ServiceLocator.Get<IUserStatProvider>().UserStat.TotalPremiumCurrency < premiumCurrencyNeeded)
				{
					Button.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.INVALID);
				}
				else
				{
					Button.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.IDLE);
				}
			}
		}

		/// <summary>
		/// Rounds up so a partial unit still costs a whole premium unit. Example: a constant of 100
		/// and an amount of 250 give 2.5, which becomes 3.
		/// </summary>
		private int ConvertToHardCurrency(Types type, int amount)
		{
			return Mathf.CeilToInt((float)amount / GamedataProvider.Gamedata.Constants.GetIntConstant("currency_conversion_soft"));
		}

		private void BuyMissingCurrency()
		{
			int premiumCurrencyNeeded = ConvertToHardCurrency(_currencyMissing, _amountMissing);
			if (ServiceLocator.Get<IUserStatProvider>().UserStat.TotalPremiumCurrency >= premiumCurrencyNeeded)
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER);

				ProductsManager.Instance.PurchaseEssence(_amountMissing, (ResponseError err) =>
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					// On an error the loading view is hidden but the panel stays open, and no
					// callback runs.
					if (err == null)
					{
						_controller.UpsellComplete();
					}
				});
			}
			else
			{
				_controller.ShowGoToStore();
				Exit();
			}
		}

		public void OnBuyWithHardCurrencyButton()
		{
			BuyMissingCurrency();
		}
	}
}
