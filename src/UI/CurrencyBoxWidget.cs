using Hail.UI;
using BELNEZA.Client;
using static BELNEZA.Client.Consumables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Shows a currency icon beside an amount string.
    /// </summary>
    public class CurrencyBoxWidget : MonoBehaviour
    {
        /// <summary>
        /// The UI Image displaying the currency icon.
        /// </summary>
        public Image CurrencyIcon;
        /// <summary>
        /// The UI TextMeshProUGUI displaying the currency amount.
        /// </summary>
        public TextMeshProUGUI CurrencyAmount;

        /// <summary>
        /// Show a given type of currency and amount.
        /// </summary>
        /// <param name="currencyType">The type of currency.</param>
        /// <param name="amount">The amount to show.</param>
        public void ShowCurrency(Types currencyType, string amount)
        {
            // get the currency icon
            string icon = string.Empty;
            // Unknown types fall back to the premium icon.
            switch (currencyType)
            {
                case Types.SoftCurrency:
                    icon = "UI/CommonIcons/Currency/icon_sc";
                    break;

                case Types.HardCurrency:
                    icon = "UI/CommonIcons/Currency/icon_hc";
                    break;

                case Types.PrismCurrency:
                    icon = "UI/CommonIcons/Currency/icon_pc";
                    break;

                default:
                    // Same fallback as ShowUserCurrency so both paths show the same icon for
                    // unlisted types.
                    icon = "UI/CommonIcons/Currency/icon_hc";
                    break;
            }
            if (CurrencyIcon != null)
            {
                CurrencyIcon.sprite = UIPrefabsManager.LoadSprite(icon, false, false, false);
            }
            if (CurrencyAmount != null)
            {
                // The amount is shown as given, with no formatting.
                CurrencyAmount.text = amount;
            }
        }

        /// <summary>
        /// Convenience function to show the current player's amount for a given type of currency.
        /// </summary>
        /// <param name="currencyType">The type of currency.</param>
        public void ShowUserCurrency(Types currencyType)
        {
            string iconPath = string.Empty;
            string amount = string.Empty;
            switch (currencyType)
            {
                case Types.SoftCurrency:
                    iconPath = "UI/CommonIcons/Currency/icon_sc";
                    // Reads the logged-in player's stats, so the client manager and its stats must
                    // be ready.
                    amount = ClientManager.Instance.UserStat.SoftCurrency.ToString();
                    break;

                case Types.HardCurrency:
                    iconPath = "UI/CommonIcons/Currency/icon_hc";
                    // Premium shows the combined total rather than a single balance.
                    int total = ClientManager.Instance.UserStat.TotalPremiumCurrency;
                    amount = total.ToString();
                    break;

                case Types.PrismCurrency:
                    iconPath = "UI/CommonIcons/Currency/icon_pc";
                    amount = ClientManager.Instance.UserStat.PrismCurrency.ToString();
                    break;

                default:
                    // Unlisted types show the premium total, matching the premium icon fallback.
                    iconPath = "UI/CommonIcons/Currency/icon_hc";
                    amount = ClientManager.Instance.UserStat.TotalPremiumCurrency.ToString();
                    break;
            }
            if (CurrencyIcon != null)
            {
                CurrencyIcon.sprite = UIPrefabsManager.LoadSprite(iconPath, false, false, false);
            }
            if (CurrencyAmount != null)
            {
                CurrencyAmount.text = amount;
            }
        }
    }
}
