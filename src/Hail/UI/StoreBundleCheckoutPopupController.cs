/*
 * After the shared checkout view fills in the title, description and price, loads a large store
 * cell prefab, parents it under _CellContainer keeping its local layout, and initializes it with
 * the product.
 */
using UnityEngine;

namespace Hail.UI
{
    public class StoreBundleCheckoutPopupController : StoreCheckoutPopupController
    {
        [SerializeField] private Transform _CellContainer;

        protected override void SetView(StoreProduct product, DecoratorConfig config)
        {
            base.SetView(product, config);

            StoreBaseCellController cell = UIPrefabsManager.Load<StoreBaseCellController>("Hail/4.0_Store/StoreLargeCellWidget", false, false, false);
            cell.transform.SetParent(_CellContainer, false);
            cell.Init(product);
        }
    }
}
