using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;

namespace Hail.UI
{
    /// <summary>
    /// Source of the store's products and prism shop, registered with the ServiceLocator.
    /// </summary>
    public interface IStoreProvider
    {
        List<Product> Products { get; }

        PrismShop PrismShop { get; }

        /// <summary>
        /// Fetches the store; onComplete gets null on success.
        /// </summary>
        void GetStore(Action<ResponseError> onComplete);
    }
}
