/*
 * Fills the chest checkout popup: a chest icon chosen from the product id, the price button, and
 * the guaranteed currency, card total and per-rarity counts from the product's chest data. SetView
 * replaces the base version without calling it, so the title and description texts are not set
 * here. Rarity widgets are spawned into a container, and the rarity section is hidden when that
 * container ends up with no children.
 */
using Keystone = BELNEZA.Keystone.Services;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Client;
using UI;

namespace Hail.UI
{
    public class StoreChestCheckoutPopupController : StoreCheckoutPopupController
    {
        [SerializeField] private Image _ChestIcon;
        [SerializeField] private TMPro.TextMeshProUGUI _GuaranteedCurrencyText;
        [SerializeField] private TMPro.TextMeshProUGUI _GuaranteedCardsText;
        [SerializeField] private Transform _GuaranteedRaritiesContainer;
        [SerializeField] private GameObject _GuaranteedRarityObject;

        public void Init(StoreProduct product, System.Action buyCallback)
        {
            base.Init(product, buyCallback);
        }

        protected override void SetView(StoreProduct product, DecoratorConfig config)
        {
            if (_ChestIcon != null)
            {
                _ChestIcon.sprite = UIPrefabsManager.LoadSprite( "Hail/CommonIcons/" + GetChestImage(product.Id), false, false, false );
            }

            _Button.SetText( StoreUtilities.FormatPrice( product ) );
            _Button.SetTextMaterial( StoreUtilities.GetPriceMaterialStyle( product ) );

            ChestData chestData = ChestData.GetChestDataForProduct((BELNEZA.Client.Model.Product)product.ProductObj);
            if (chestData != null)
            {
                if (_GuaranteedCurrencyText != null)
                {
                    _GuaranteedCurrencyText.text = chestData.SoftCurrency;
                }
                if (_GuaranteedCardsText != null)
                {
                    _GuaranteedCardsText.text = chestData.TotalCards.ToString();
                }

                if (_GuaranteedRaritiesContainer != null && chestData.GuaranteedCountForRarity != null
                        && chestData.GuaranteedCountForRarity.Length > 0)
                {
                    // The array index is the rarity value, and counts of zero or less are skipped.
                    // So counts {0, 2, 1} produce two widgets, for rarities 1 and 2.
                    for (int i = 0; i < chestData.GuaranteedCountForRarity.Length; i++)
                    {
                        if (chestData.GuaranteedCountForRarity[i] <= 0)
                        {
                            continue;
                        }

                        var go = UIPrefabsManager.Load<CardRarityAmountController>("Hail/2.0_MainHub/CardRarityAmount", false, false, false);
                        go.transform.SetParent(_GuaranteedRaritiesContainer.transform, false);
                        go.Init((GameplayCommon.RarityTypes)i, chestData.GuaranteedCountForRarity[i]);
                    }
                }

                // Counts every child of the container, including any already present in the
                // prefab, not only the widgets spawned above.
                if (_GuaranteedRaritiesContainer.childCount <= 0)
                {
                    _GuaranteedRarityObject.SetActive(false);
                }
            }
        }

        private string GetChestImage(string chestId)
        {
            // The id must contain '_'. For "a_store_b_3", the part before the last '_' is
            // "a_store_b", Replace turns every "store" into "pvp" to give "a_pvp_b", and the
            // result is "PVP/pf_icon_a_pvp_b".
            int lastIndex = chestId.LastIndexOf('_');
            string storeId = chestId.Substring(0, lastIndex);
            //fixup for an edge case which emerged in 5.5  
            storeId = storeId.Replace("store", "pvp");
            return "PVP/pf_icon_" + storeId;
        }
    }
}
