/*
 * Both ConfigView overrides are empty, so the label keeps whatever text the prefab gives it for
 * any product or drop.
 */
using UnityEngine;
using static BELNEZA.Client.Consumables;
using TMPro;
using UI;

namespace Hail.UI
{
    public class StoreProductTypeLabel : StoreDecorator
    {
        [SerializeField] private TextMeshProUGUI _Text;

        public override void ConfigView(DecoratorConfig config)
        {
        }

        public override void ConfigView(DecoratorConfig decoratorConfig, BELNEZA.Client.Model.ProductDrop drop)
        {
        }
    }
}
