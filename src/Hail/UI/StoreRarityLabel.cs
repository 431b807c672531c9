/*
 * Writes the rarity of the card whose id equals the product view's id, followed by a localized
 * card word. The drop overload does nothing.
 */
using UnityEngine;

namespace Hail.UI
{
    public class StoreRarityLabel : StoreDecorator
    {
        [SerializeField] TMPro.TextMeshProUGUI _Text;

        public override void ConfigView(DecoratorConfig config)
        {

            // Ids that match no card model fall back to Common.
            GameplayCommon.RarityTypes rarityType = GameplayCommon.RarityTypes.Common;

            var card = GamedataProvider.Gamedata.Cards.GetCardModelByID(config.ProductView.ViewId);
            if (card != null)
            {
                rarityType = card.RarityType;
            }

            _Text.text = UICardUtility.GetLocalizedRarity(rarityType) + " " + BELNEZA.Client.Localization.LocalizationProvider.Localize("ID_CARD_SLOT_CARD");
        }

        public override void ConfigView(DecoratorConfig decoratorConfig, BELNEZA.Client.Model.ProductDrop drop) { }

    }
}
