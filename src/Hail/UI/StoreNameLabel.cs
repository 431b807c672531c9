/*
 * Sets the label to the product view's localized name. For a single drop, it uses that drop's own
 * localized name and ignores the config.
 */
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
    public class StoreNameLabel : StoreDecorator
    {
        [SerializeField] private TMPro.TextMeshProUGUI _Text;

        public override void ConfigView(DecoratorConfig decoratorConfig)
        {
            _Text.text = decoratorConfig.ProductView.NameLoc;
        }

        public override void ConfigView(DecoratorConfig decoratorConfig, BELNEZA.Client.Model.ProductDrop drop)
        {
            _Text.text = drop.GetLocalizedName();
        }
    }
}
