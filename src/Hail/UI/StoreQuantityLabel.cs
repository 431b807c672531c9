/*
 * Shows the quantity of the product view or drop, colored by its consumable type.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Hail.UI
{
    public class StoreQuantityLabel : StoreDecorator
    {
        [SerializeField] private TMPro.TextMeshProUGUI _Text;

        public override void ConfigView(DecoratorConfig config)
        {
            int quantity = config.ProductView.Quantity;
            // Quantities of 1 or less show blank: 5 shows "5", and 1 shows nothing. The text's
            // current color is passed into the color lookup along with the type.
            _Text.text = quantity > 1 ? quantity.ToString() : string.Empty;
            _Text.color = global::UI.UIColorsHelper.GetCurrencyColor(config.ProductView.ConsumableType, _Text.color);
        }
        public override void ConfigView(DecoratorConfig decoratorConfig, BELNEZA.Client.Model.ProductDrop drop)
        {
            int quantity = drop.GetQuantity();
            _Text.text = quantity > 1 ? quantity.ToString() : string.Empty;
            _Text.color = global::UI.UIColorsHelper.GetCurrencyColor(drop.ConsumableType(), _Text.color);
        }
    }
}
