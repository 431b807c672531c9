using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BELNEZA.Keystone.UI;
using BELNEZA.Client.Model;

namespace Hail.UI
{
    /// <summary>
    /// Cell whose look comes entirely from its decorator list; each Init overload fans one
    /// DecoratorConfig out to every decorator in list order.
    /// </summary>
    public class StoreItemCell : UIMonoBehaviour
    {
        [SerializeField] private List<StoreDecorator> _Decorators;

        /// <summary>
        /// Initializes and sets the visual elements for a given store item.
        /// </summary>
        /// <param name="drop"> The ProductDrop to configure for this cell.</param>
        /// <param name="parentProduct"> The StoreProduct that owns this drop.</param>
        public void Init(ProductDrop drop, StoreProduct parentProduct)
        {
            DecoratorConfig config = new DecoratorConfig();
            // The view is looked up by the drop's ID, but decorators given the drop may read the
            // drop itself rather than this view.
            config.ProductView = StoreProductView.GetStoreProductViewForKey(drop.GetID());

            for (int i = 0; i < _Decorators.Count; i++)
            {
                _Decorators[i].ConfigView(config, drop);
            }
        }

        /// <summary>
        /// Initializes and sets the visual elements for a given store item.
        /// </summary>
        /// <param name="parentProduct"> The StoreProductView to configure for this cell.</param>
        public void Init(StoreProductView parentProduct)
        {
            DecoratorConfig config = new DecoratorConfig();
            config.ProductView = parentProduct;

            // Calls the single-argument overload, so decorators here see only the product view.
            for (int i = 0; i < _Decorators.Count; i++)
            {
                _Decorators[i].ConfigView(config);
            }
        }
    }
}
