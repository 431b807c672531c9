/*
 * DecoratorConfig carries a product view and an availability flag that defaults to true. Every
 * StoreDecorator must handle it, while the drop overload does nothing unless overridden.
 */
using static BELNEZA.Client.Consumables;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    public class DecoratorConfig
    {
        public StoreProductView ProductView;
        public bool Available = true;
    }
    public abstract class StoreDecorator : UIMonoBehaviour
    {
        public abstract void ConfigView(DecoratorConfig decoratorConfig);

        public virtual void ConfigView(DecoratorConfig decoratorConfig, ProductDrop drop) {}
    }
}
