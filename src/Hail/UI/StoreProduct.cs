/*
 * Adapts either a Product or a PrismShopItem into the single shape the store UI consumes: id,
 * numeric price and its currency type, contents, and an Active flag. The source object and its
 * runtime type are kept in ProductObj and ProductType for code that needs the original. ViewId
 * starts equal to Id.
 */
namespace Hail.UI
{
    using System;
    using System.Collections.Generic;
    using static BELNEZA.Client.Consumables;
    using BELNEZA.Client.Model;

    public class StoreProduct
    {
        public List<ProductDrop> Contents = new List<ProductDrop>();

        public string Id;
        public float Price;
        public string OriginalPrice = string.Empty;

        public Types PriceType;
        public string ViewId = string.Empty;

        public object ProductObj = null;
        public Type ProductType = null;

        public StoreController.Section SectionType;

        public Action<StoreProduct, UnityEngine.Vector3> BuyAction = null;

        public bool Active = true;

        public StoreProduct(Product product)
        {
            Id = product.ID;
            Price = product.Price;
            PriceType = product.GenericProductCurrencyType;
            Contents = product.FeaturedItems;

            ProductObj = product;
            ProductType = product.GetType(); 

            Product original = product.OriginalProduct;
            // Empty when there is no original product; otherwise holds the original's formatted
            // price.
            OriginalPrice = original == null ? string.Empty : ProductsManager.Instance.FormatPrice(original);
            
            // A bought Product becomes inactive.
            Active = !product.Bought;

            ViewId = Id;
        }

        public StoreProduct(PrismShopItem product)
        {
            Id = product.GenericProductID;
            Price = product.GenericProductPrice;
            PriceType = Types.SoftCurrency; //always currency type softcurrency
            // With Contents null, StoreProductView.GetNestedViews can only build nested views for
            // a prism item from payload contents.
            Contents = null;

            ProductObj = product;
            ProductType = product.GetType();
            ViewId = Id;
            // Active while MaxQuantity is above zero.
            Active = product.MaxQuantity > 0;
        }
    }
}
