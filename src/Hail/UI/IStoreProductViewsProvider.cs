namespace Hail.UI
{
    /// <summary>
    /// Keeps the store product views by id, registered with the ServiceLocator while the store is open.
    /// </summary>
    public interface IStoreProductViewsProvider
    {
        void AddViewForProduct(StoreProductView view);

        StoreProductView GetViewForStoreProduct(string id);
    }
}
