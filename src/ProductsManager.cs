/*
 * Keeps the client's store catalogue and runs its purchase flows. Server products are fetched,
 * matched to platform billing info by bundle ID, indexed by ID in _productsMap and kept in display
 * order in _products, with sale variants shown in the slot of the product they replace. Purchases
 * go through CallBuyProduct and BuyProductCallback, which apply drops, sync free-token counts and
 * answer both the pending in-app callback and the caller's callback. In-app receipts are saved to
 * encrypted prefs before the server call and replayed by ValidateOldReceipts. Prism shop calls
 * share PrismCallback, and rewarded video ads end in server polling for the reward before
 * _fyberCallback fires.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Events;
using UI;
using System;
using Hail.UI;

using FyberPlugin;
using Newtonsoft.Json;

/// <summary>
/// Registered both as a static singleton and as the IStoreProvider service in Awake. The callback
/// fields below each hold one pending request, so starting a second in-app purchase or ad before
/// the first returns replaces the earlier callback.
/// </summary>
public class ProductsManager : MonoBehaviour, IStoreProvider
{
    /// <summary>
    /// Product.Category strings are compared against these member names through ToString(), so
    /// renaming a member stops it matching server data. HIDDEN is also assigned on the client in
    /// UpdateProducts, to products that a sale copy replaces.
    /// </summary>
    public enum ProductCategory
    {
        PRISM,
        GACHA,
        ESSENCE,
        SPECIALS,
        ITEMS,
        VAULT,
        OFFER,
        HIDDEN,
        PVP_CHEST,
        FREE_CHEST,
        SUBSCRIPTION,
        VIDEO_AD,
        RAINBOW_ROAD,
        STORE_CHEST,
        EVENT,
        TARGETED_OFFER,
        GUILD_OFFER,
    };

    /// <summary>
    /// Recomputed on each read through GetDisplayProducts, so callers get a new filtered list
    /// rather than _products itself.
    /// </summary>
    public List<Product> Products { get { return GetDisplayProducts(); } }
    public BELNEZA.Client.Model.PrismShop PrismShop { get { return _prismShop; } }
    public static ProductsManager Instance { get { return _instance; } }

    /// <summary>
    /// Marks a sale variant: for ID "gem_pack" the sale product is "gem_pack_sale". GetProductById
    /// prefers it and GetOriginalProduct strips it.
    /// </summary>
    private const string SALE_SUFFIX = "_sale";
    /// <summary>
    /// Key under which LocalPurchaseData is kept as JSON in EncryptedPlayerPrefs.
    /// </summary>
    private static string LOCAL_PURCHASES_KEY = "__local_purchases__";
    private BELNEZA.Client.Model.PrismShop _prismShop;
    /// <summary>
    /// Set only while an in-app purchase is in progress; cleared once BuyProductCallback or
    /// PurchaseFailed answers it, or by ResetIAPCallback.
    /// </summary>
    private System.Action<ResponseError, ProductDropWrapper> _inAppPurchaseCallback;
    /// <summary>
    /// Receives the outcome of the current ad request: (null, null) means no reward, and an empty
    /// ProductDropWrapper means the server confirmed the reward.
    /// </summary>
    private System.Action<ResponseError, ProductDropWrapper> _fyberCallback;
    private List<Product> _products = new List<Product>();
    private Dictionary<string, Product> _productsMap = new Dictionary<string, Product>();
    private List<CatalogData> _uniqueGachaPacks = new List<CatalogData>();
    private static ProductsManager _instance;
    private Ad _showingAd;
    /// <summary>
    /// Product ID sent with the last RequestAd, reused by WaitForAdRewards when polling the server.
    /// </summary>
    private string _fyberRequestProductId;

    /// <summary>
    /// Unity runs Awake before any Start, so Instance and the service lookup are ready when other
    /// objects start.
    /// </summary>
    public void Awake()
    {
        _instance = this;

        ServiceLocator.Register<IStoreProvider>(this);
    }

    /// <summary>
    /// Drops the pending in-app callback so a later PurchaseFailed or purchase completion no longer
    /// reaches whoever started the purchase.
    /// </summary>
    public void ResetIAPCallback() {
        _inAppPurchaseCallback = null;
    }

    /// <summary>
    /// On success GetProductsAndPrismShop has already refreshed _prismShop, _products and
    /// _productsMap by the time onComplete runs.
    /// </summary>
    public void GetStore(System.Action<ResponseError> onComplete)
    {
        GetProductsAndPrismShop((err, res) =>
        {
            onComplete(null);
        });
    }

    #region Public methods
    /// <summary>
    /// Tries id, then id + "_split", then that name plus "_a", then plus "_b"; for "chest" the
    /// tries are "chest", "chest_split", "chest_split_a", "chest_split_b". If all four miss, an
    /// error is reported and null is returned.
    /// </summary>
    public Product GetSplitProductById(string id)
    {
        if(!_productsMap.ContainsKey(id))
        {
            id +="_split";
            if (!_productsMap.ContainsKey(id))
            {
                string optionA = id + "_a";
                string optionB = id + "_b";
                if (_productsMap.ContainsKey(optionA))
                {
                    return _productsMap[optionA];
                }
                if (_productsMap.ContainsKey(optionB))
                {
                    return _productsMap[optionB];
                }
                ClientErrorManager.HandleError("Split product " + id + " does not exist");
                return null;
            }
        }       

        return _productsMap[id];
    }

    /// <summary>
    /// Returns the sale variant when one is loaded, so asking for "gem_pack" yields "gem_pack_sale"
    /// if present. Otherwise it returns the plain product, or null with an error report if neither
    /// is in _productsMap.
    /// </summary>
    public Product GetProductById(string id)
    {
        if (id == null)
        {
            return null;
        }

        string saleId = id + SALE_SUFFIX;
        if(_productsMap.ContainsKey(saleId))
        {
            return _productsMap[saleId];
        }
        else if(_productsMap.ContainsKey(id))
        {
            return _productsMap[id];
        }

        ClientErrorManager.HandleError("Product " + id + " does not exist");
        return null;
    }

    /// <summary>
    /// Unlike GetProductById, this ignores sale variants, and it treats an empty id like null: null
    /// is returned with no error report.
    /// </summary>
    public Product GetOriginalProductById(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        
        if(_productsMap.ContainsKey(id))
        {
            return _productsMap[id];
        }

        ClientErrorManager.HandleError("Product " + id + " does not exist");
        return null;
    }

    /// <summary>
    /// Maps a sale product back to its base product by trimming SALE_SUFFIX, e.g. "gem_pack_sale"
    /// to "gem_pack". Non-sale products and missing base IDs yield null without an error.
    /// </summary>
    public Product GetOriginalProduct(BELNEZA.Client.Model.Product product)
    {
        if (product == null || !product.ID.EndsWith(SALE_SUFFIX))
        {
            return null;
        }

        string id = product.ID.Substring(0, product.ID.Length - SALE_SUFFIX.Length);
        if (_productsMap.ContainsKey(id))
        {
            return _productsMap[id];
        }

        return null;
    }

    /// <summary>
    /// Refreshes the catalogue from the server; callback receives the list after in-app info is
    /// attached and the caches are rebuilt.
    /// </summary>
    public void GetProductsList(System.Action<List<Product>> callback)
    {
        ClientManager.Instance.ProductService.List((err, list) =>
        {
            if (err != null)
            {
                return;
            }
            UpdateProductsWithIAP(list, callback);
        });
    }

    /// <summary>
    /// Groups products by ProductBundleId so that one store lookup can fill ProductInfo on all
    /// products sharing a bundle. inAppPurchaseIds gets one entry per product, so a shared bundle
    /// ID repeats in the request.
    /// </summary>
    private void UpdateProductsWithIAP(List<Product> list, System.Action<List<Product>> callback) {

        Dictionary<string, List<Product>> inAppPurchaseMap = new Dictionary<string, List<Product>>();
        List<string> inAppPurchaseIds = new List<string> ();

        // With a null list, only a generic error message is shown; the caches are not touched and
        // callback is not called.
        if (list == null)
        {
            ClientErrorManager.ShowErrorMessage("ID_ERROR_PROCESSING_REQUEST");
            return;
        }

        for (int index = 0; index < list.Count; index++)
        {
            if (list[index] == null) {
                continue;
            }

            if(list[index].ProductBundleId != null) {
                if(!inAppPurchaseMap.ContainsKey(list[index].ProductBundleId)) {
                    inAppPurchaseMap[list[index].ProductBundleId] = new List<Product>();
                }

                inAppPurchaseMap[list[index].ProductBundleId].Add(list[index]);
                inAppPurchaseIds.Add(list[index].ProductBundleId);
            }
        }

        // With no in-app products, the caches are rebuilt and callback runs synchronously, with no
        // loading view.
        if(inAppPurchaseIds.Count == 0) {
            UpdateProducts(list);
            callback(list);
            return;
        }

        // The loading overlay covers the asynchronous store query and is hidden first thing in its
        // completion handler.
        Hail.UI.WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
        InAppPurchaseManager.Instance.GetProducts(inAppPurchaseIds, () => {
            Hail.UI.WindowsManager.HideLoading(LoadingViewType.SERVER);
            // A bundle the store did not return, or returned with null info, leaves ProductInfo
            // unset; GetDisplayProducts and FilterByCategory then exclude those products.
            foreach (string bundleId in inAppPurchaseIds) {
                if(InAppPurchaseManager.Instance.ProductList.ContainsKey(bundleId)) {
                    InAppPurchaseManager.ProductInfo productInfo = InAppPurchaseManager.Instance.ProductList[bundleId];
                    if(productInfo != null && inAppPurchaseMap.ContainsKey(bundleId)) {
                        foreach(Product p in inAppPurchaseMap[bundleId]) {
                            p.ProductInfo = productInfo;
                        }
                    }
                }
            }

            // UpdateProducts runs only after ProductInfo is attached, so the rebuilt caches hold
            // the enriched products.
            UpdateProducts(list);
            callback(list);
        });
    }

    /// <summary>
    /// Linear scan of _products in display order that returns the first match. This can be a sale
    /// copy inserted by UpdateProducts, which shares its bundle ID, rather than the object held in
    /// _productsMap.
    /// </summary>
    public Product FindProductByBundleId(string bundleId) {
        for(int i = 0; i < _products.Count; ++i) {
            if(bundleId == _products[i].ProductBundleId) {
                return _products[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Applies the prism shop first, then the products with in-app info. callback gets the raw
    /// StoreResponse only after both caches are updated; if the request fails, it gets the error
    /// alone and neither cache is changed.
    /// </summary>
    public void GetProductsAndPrismShop(System.Action<ResponseError,StoreResponse> callback)
    {
        ClientManager.Instance.ProductService.GetProductsAndPrismShop((err, result) =>
        {            
            if(err != null)
            {
                callback(err, null);
                return;
            }

            UpdatePrismShop(result.PrismShop);
            UpdateProductsWithIAP(result.Products, (list) =>
            {
                callback(null, result);
            });
        });
    }

    public void StartPVPChestTimer(string recipeId, string productId, System.Action<ResponseError> callback)
    {
        ClientManager.Instance.ProductService.StartPVPChestTimer(recipeId, productId, callback);
    }

    /// <summary>
    /// Adds each recipe count to Tokens.Inventory, so counts accumulate: calling twice with
    /// {"gold_pack": 2} raises Inventory by 4. Only products in _productsMap are touched. Gacha
    /// products then get their notification stored or removed depending on whether any tokens
    /// remain.
    /// </summary>
    public void UpdateProductsWithRecipes(Dictionary<string,int> recipesCount)
    {
        if (recipesCount == null)
        {
            return;
        }
        foreach (Product p in _productsMap.Values)
        {
            if (!string.IsNullOrEmpty(p.RecipeName) && recipesCount.ContainsKey(p.RecipeName))
            {
                p.Tokens.Inventory += recipesCount[p.RecipeName];

                if (p.Category.Equals(ProductCategory.GACHA.ToString()))
                {
                    if (p.Tokens.Count > 0 || p.Tokens.Inventory > 0)
                    {
                        NotificationsManager.Instance.StoreNewNotification(NotificationType.GACHA, p.ID, p);
                    }
                    else
                    {
                        NotificationsManager.Instance.RemoveNotification(NotificationType.GACHA, p.ID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both caches from products. The received list itself becomes _products and is
    /// modified in place below. When IDs repeat, the map keeps the first occurrence.
    /// </summary>
    private void UpdateProducts(List<Product> products)
    {
        _products = products;
        _productsMap = new Dictionary<string, BELNEZA.Client.Model.Product>();
        for (int i = 0; i < _products.Count; i++)
        {
            if (!_productsMap.ContainsKey(_products[i].ID))
            {
                _productsMap.Add(_products[i].ID, _products[i]);
            }
        }

        // productIndices keeps each ID's first position in the list as received, before any sale
        // copies are inserted.
        Dictionary<string, int> productIndices = new Dictionary<string, int>();
        BELNEZA.Client.Model.Product newSpecialsProduct = null;
        for (int i = 0; i < _products.Count; i++)
        {
            // Only the first product in TARGETED_OFFER, SPECIALS or OFFER is tracked for the
            // new-special badge.
            if (newSpecialsProduct == null)
            {
                if(_products[i].Category.Equals(ProductCategory.TARGETED_OFFER.ToString()) ||
                    _products[i].Category.Equals(ProductCategory.SPECIALS.ToString()) ||
                    _products[i].Category.Equals(ProductCategory.OFFER.ToString()))
                {
                    newSpecialsProduct = _products[i];
                }
            }

            if (!productIndices.ContainsKey(_products[i].ID))
            {
                productIndices.Add(_products[i].ID, i);
            }
        }
        // The badge key is per user and stores the tracked special's ExpiresAt as a float. A
        // missing key, or any different value, raises the STORE "NewSpecial" notification and
        // records the new value; an equal value raises nothing.
        if(newSpecialsProduct != null)
        {
            string key = BELNEZA.Client.ClientManager.Instance.User.Id + "_NEW_SPECIAL_EXPIRES_AT";
            if( PlayerPrefs.HasKey(key) )
            {
                float lastTime = PlayerPrefs.GetFloat(key);
                if (newSpecialsProduct.ExpiresAt != lastTime)
                {
                    BELNEZA.Events.NotificationsManager.Instance.StoreNewNotification(NotificationType.STORE, "NewSpecial", 1);
                    PlayerPrefs.SetFloat(key, (float)newSpecialsProduct.ExpiresAt);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                BELNEZA.Events.NotificationsManager.Instance.StoreNewNotification(NotificationType.STORE, "NewSpecial", 1);
                PlayerPrefs.SetFloat(key, (float)newSpecialsProduct.ExpiresAt);
                PlayerPrefs.Save();
            }
        }

        // For each product whose OriginalProduct is loaded, the original is set to HIDDEN, and a
        // JSON deep copy of the replacing product takes the original's category, so the sale shows
        // where the original did.
        List<BELNEZA.Client.Model.Product> copyOfOriginalProduct = new List<BELNEZA.Client.Model.Product>();
        List<int> copyIndices = new List<int>();
        for(int i = 0;i < _products.Count;i++)
        {
            BELNEZA.Client.Model.Product originalProduct = _products[i].OriginalProduct;
            string originalProductId = originalProduct == null ? string.Empty : originalProduct.ID;
            if(!string.IsNullOrEmpty(originalProductId) && _productsMap.ContainsKey(originalProductId))
            {
                string originalCategory = _productsMap[originalProductId].Category;
                _productsMap[originalProductId].Category = ProductCategory.HIDDEN.ToString();
                // A separate object is needed because the copy's category differs from
                // _products[i], which stays in the list under its own category.
                string serializedOriginalProduct =  Newtonsoft.Json.JsonConvert.SerializeObject(_products[i]);
                BELNEZA.Client.Model.Product copy = JsonConvert.DeserializeObject<BELNEZA.Client.Model.Product>(serializedOriginalProduct); 
                copy.Category = originalCategory;
                copyOfOriginalProduct.Add(copy);

                // For VAULT or ESSENCE originals the replacing product is also hidden, so only the
                // copy in the original's slot shows. For other categories both the copy and the
                // replacing product appear.
                if(originalCategory.Equals(ProductCategory.VAULT.ToString()) ||
                    originalCategory.Equals(ProductCategory.ESSENCE.ToString())) {
                    _products[i].Category = ProductCategory.HIDDEN.ToString();
                }

                if(productIndices.ContainsKey(originalProductId))
                {
                    // Adding copyIndices.Count accounts for copies already inserted ahead. With
                    // originals P at 2 and Q at 4, the targets are 2 and 4 + 1 = 5: inserting at 2
                    // shifts Q to 5, so each copy lands just before its original.
                    copyIndices.Add(productIndices[originalProductId] + copyIndices.Count);
                }
            }
        }
        // Copies are inserted only when each one found a position, which keeps copyIndices aligned
        // with copyOfOriginalProduct.
        if(copyOfOriginalProduct.Count > 0 && copyOfOriginalProduct.Count == copyIndices.Count)
        {
            for(int i = 0;i < copyOfOriginalProduct.Count;i++)
            {
                _products.Insert(copyIndices[i],copyOfOriginalProduct[i]);
            }
        }
    } 

    /// <summary>
    /// Video-ad products are appended after the specials only when FyberUtils reports ads enabled;
    /// both lists pass through FilterByCategory's in-app check.
    /// </summary>
    public List<BELNEZA.Client.Model.Product> GetSpecials()
    {
        List<BELNEZA.Client.Model.Product> specialProducts =  FilterByCategory(ProductCategory.SPECIALS);

        if(FyberUtils.IsFyberEnabled())
        {
            specialProducts.AddRange(FilterByCategory(ProductCategory.VIDEO_AD));
        }

        return specialProducts;
    }

    public bool SpecialsExist()
    {
        List<BELNEZA.Client.Model.Product> specialProducts = GetSpecials();
        return specialProducts.Count > 0;
    }

    // Filters out IAP products if they don't have product info (should naturally clear from the shop)
    public List<BELNEZA.Client.Model.Product> GetDisplayProducts()
    {
        // CurrencyType is an int compared with the enum's GetHashCode, which for an int-based enum
        // is its numeric value. Products not paid by in-app purchase are kept as they are; in-app
        // ones are kept only once ProductInfo is set.
        List<BELNEZA.Client.Model.Product> products = new List<Product>();
        for (int i = 0; i < _products.Count; i++)
        {
            if(_products[i].CurrencyType != BELNEZA.Client.Consumables.Types.InAppPurchase.GetHashCode()) {
                products.Add(_products[i]);
            } else if(_products[i].ProductInfo != null) {
                products.Add(_products[i]);
            }
        }
        return products;
    }
    
    /// <summary>
    /// Exact, case-sensitive match on the category string, with the same in-app filter as
    /// GetDisplayProducts, so HIDDEN products and in-app products lacking store info are left out.
    /// </summary>
    public List<BELNEZA.Client.Model.Product> FilterByCategory(ProductCategory category)
    {
        List<BELNEZA.Client.Model.Product> products = new List<Product>();
        for (int i = 0; i < _products.Count; i++)
        {
            if (_products[i].Category == category.ToString())
            {
                if(_products[i].CurrencyType != BELNEZA.Client.Consumables.Types.InAppPurchase.GetHashCode()) {
                    products.Add(_products[i]);
                } else if(_products[i].ProductInfo != null) {
                    products.Add(_products[i]);
                }
            }
        }
        return products;
    }

    /*
     Gets CatalogData for the given Gacha PK
     */
    public List<CatalogData> GetGachaCatalogsForID(string id)
    {
        // Several gacha products can share one catalog ID, so the result holds one CatalogData per
        // matching product.
        List<BELNEZA.Client.Model.Product> products = FilterByCategory(ProductCategory.GACHA);
        List<CatalogData> result = new List<CatalogData>();

        for (int i = 0; i < products.Count; i++)
        {
            CatalogData cg = products[i].GetCatalogData();
            if (cg.ID == id)
            {
                result.Add(cg);
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps the first CatalogData seen for each catalog ID among visible gacha products, skipping
    /// null products and products without catalog data.
    /// </summary>
    public List<CatalogData> GetUniqueGachaPacks()
    {
        List<BELNEZA.Client.Model.Product> products = FilterByCategory(ProductCategory.GACHA);
        Dictionary<string, CatalogData> uniquePackIDs = new Dictionary<string, CatalogData>();

        for (int i = 0; i < products.Count; i++)
        {
            if (products[i] == null)
            {
                continue;
            }

            CatalogData cg = products[i].GetCatalogData();
            if (cg == null)
            {
                continue;
            }

            if (!uniquePackIDs.ContainsKey(cg.ID))
            {
                uniquePackIDs.Add(cg.ID, cg);
            }
        }

        return new List<CatalogData>(uniquePackIDs.Values);
    }

    public List<BELNEZA.Client.Model.Product> GetProductsForGachaPack(CatalogData pack)
    {
        // Products are resolved through the gamedata catalog and _productsMap rather than
        // _products, so HIDDEN originals are included. Catalog entries whose ProductId is not
        // loaded are skipped.
        List<CatalogData> packs = GamedataManager.Instance.Gamedata.Catalog.FindMultipleByPK(pack.ID);
        List<BELNEZA.Client.Model.Product> result = new List<Product>();
        for(int i = 0; i < packs.Count; i++)
        {
            if(!_productsMap.ContainsKey(packs[i].ProductId))
            {
                continue;
            }
            result.Add(_productsMap[packs[i].ProductId]);
        }
        return result;
    }

    /// <summary>
    /// In-app products hand off to platform billing, and callback is kept in
    /// _inAppPurchaseCallback; PurchaseFailed and BuyProductCallback are where it is answered.
    /// Other products go straight to CallBuyProduct.
    /// </summary>
    public void BuyProduct(Product product, System.Action<ResponseError, ProductDropWrapper> callback)
    {
        if(product.IsIAP()) 
        {
            // A missing bundle ID or unavailable billing reports an error and answers callback
            // with (null, null): neither an error nor drops.
            if(string.IsNullOrEmpty(product.ProductBundleId) || !InAppPurchaseManager.Instance.IsBillingAvailable) {
                    BELNEZA.Client.ClientErrorManager.HandleError("Invalid Product ID");
                    callback(null, null);
            } else {
                _inAppPurchaseCallback = callback;
                InAppPurchaseManager.Instance.PurchaseItem (product);
            }
            return;
        }

        // Clears any in-app callback left from an earlier purchase so that this purchase's result
        // is not delivered to it.
        _inAppPurchaseCallback = null;
        // Products whose catalog category is VIDEO_AD return here with no server call and no
        // callback.
        if (product.GetCatalogData() != null)
        {
            if(product.GetCatalogData().Category == ProductCategory.VIDEO_AD.ToString())
            {
                return;
            }
        }

        // Any remaining free token, meaning Tokens.Total of 1 or more, sends the buy with
        // useFreeTokens true.
        bool useFreeTokens = false;
        if (product.Tokens != null)
        {
            useFreeTokens = product.Tokens.Total > 0;
        }
        CallBuyProduct(product, useFreeTokens, null, callback);
    }

    public void RequestPVPChestAd(System.Action<ResponseError, ProductDropWrapper> callback)
    {
        // The fixed ID stored by RequestAd is what WaitForAdRewards later sends to the server when
        // checking for the reward.
        _fyberCallback = callback;
        this.RequestAd("fyber_pvp_chest");
    }

    public void RequestFreeChestUpgrade(System.Action<ResponseError, ProductDropWrapper> callback)
    {
        _fyberCallback = callback;
        this.RequestAd("fyber_free_upgrade");
    }

    public void ClaimStarChest(System.Action<ResponseError, ProductDropWrapper> callback)
    {
        ClientManager.Instance.ProductService.ClaimStarChest(callback);
    }

    public void ClaimSubscription(Product product, System.Action<ResponseError, ProductDropWrapper> callback)
    {
        // Server token state is written both to the passed product and to the _productsMap entry
        // for its ID; these can be separate objects because sale copies and refreshed lists create
        // new instances. SubscriptionNextClaimAt is set on the passed product only.
        ClientManager.Instance.ProductService.ClaimSubscription(product.ID, (err, res) =>
        {
            if(err != null)
            {
                callback(err, null);
                return;
            }

            if(res.Tokens != null)
            {
                product.Tokens.Count = res.Tokens.Count;
                product.Tokens.Inventory = res.Tokens.Inventory;
                product.Tokens.ExpiresAt = res.Tokens.ExpiresAt;

                if (_productsMap.ContainsKey(product.ID))
                {
                    _productsMap[product.ID].Tokens.Count = product.Tokens.Count;
                    _productsMap[product.ID].Tokens.Inventory = product.Tokens.Inventory;
                    _productsMap[product.ID].Tokens.ExpiresAt = product.Tokens.ExpiresAt;
                }
            }
            
            product.SubscriptionNextClaimAt = res.SubscriptionNextClaimAt;
            callback(null, res);
        });
    }

    #endregion

    #region Purchase Callbacks

    /// <summary>
    /// Reports a billing failure as a ResponseError with silent set. The slot is cleared whether or
    /// not a callback was waiting.
    /// </summary>
    public void PurchaseFailed(string error)
    {
        if (_inAppPurchaseCallback != null)
        {
            ResponseError err = new ResponseError ();
            err.message = error;
            err.silent = true;
            _inAppPurchaseCallback (err, null);
        }
        _inAppPurchaseCallback = null;
    }
    #endregion

    #region buy
    public void CallBuyProduct(Product product, bool useFreeTokens, string receipt, System.Action<ResponseError, ProductDropWrapper> callback)
    {
        // Card IDs are stored before the request, and so before any drops from it are applied.
        CardManager.Instance.StorePreviousCardIds();
        // The receipt is saved locally before the server call. BuyProductCallback removes it only
        // on success or on a 400–419 rejection, so other failures leave it for ValidateOldReceipts
        // to replay.
        if (product.IsIAP())
        {
            StoreLocalPurchase(product.ID, receipt);
        }

        ClientManager.Instance.ProductService.Buy(product.ID, useFreeTokens, receipt, (err, response) =>
        {	
            BuyProductCallback(product, useFreeTokens, receipt, err, response, callback);
        });
    }

    /// <summary>
    /// Order matters: drops are applied and token counts synced before either callback runs, and
    /// the in-app callback is answered before the caller's. The local receipt is deleted and
    /// revenue reported only after both callbacks.
    /// </summary>
    private void BuyProductCallback(Product product, bool useFreeTokens, string receipt, ResponseError err, ProductDropWrapper response, System.Action<ResponseError,ProductDropWrapper> callback)
    {
        if (err != null)
        {
            // Status codes 400 to 419 drop the stored receipt. Any other error, such as a 500,
            // keeps it for a later ValidateOldReceipts.
            if(product.IsIAP() && err.statusCode >= 400 && err.statusCode <= 419)
            {
                DeleteLocalPurchase(product.ID, receipt);
            }

            if (_inAppPurchaseCallback != null)
            {
                _inAppPurchaseCallback(err, null);
                _inAppPurchaseCallback = null;
            }

            if(callback != null)
            {
                callback(err, null);
            }
            return;
        }

        // Drops are copied into a List<IConsumable> for UpdateClientWithDrops. The source tag
        // separates free-token buys ("product_buy_free") from paid ones.
        List<IConsumable> drops = new List<IConsumable>();
        for(int i = 0; i < response.Drops.Count; i++)
        {
            drops.Add(response.Drops[i]);
        }

        if (useFreeTokens) {
            Consumables.UpdateClientWithDrops(drops, "product_buy_free");
        } else {
            Consumables.UpdateClientWithDrops(drops, "product_buy");
        }
        // The server's token state is written to both the passed product and the _productsMap
        // entry, because callers may hold a sale copy, or an object from an earlier list, that is
        // not the cached one.
        if (useFreeTokens && response.Tokens != null)
        {
            product.Tokens.Count = response.Tokens.Count;
            product.Tokens.Inventory = response.Tokens.Inventory;
            product.Tokens.ExpiresAt = response.Tokens.ExpiresAt;
            product.Tokens.TotalUsedCount = response.Tokens.TotalUsedCount;

            if (_productsMap.ContainsKey(product.ID))
            {
                _productsMap[product.ID].Tokens.Count = product.Tokens.Count;
                _productsMap[product.ID].Tokens.Inventory = product.Tokens.Inventory;
                _productsMap[product.ID].Tokens.ExpiresAt = product.Tokens.ExpiresAt;
                _productsMap[product.ID].Tokens.TotalUsedCount = product.Tokens.TotalUsedCount;
            }
        }

        // Products with Growth in their catalog data trigger a full catalogue refresh whose result
        // only updates the caches; the callbacks below do not wait for it.
        if(product.GetCatalogData() != null && product.GetCatalogData().Growth != null)
        {
           GetProductsList( (products) =>{
            });
        }

        if (_inAppPurchaseCallback != null)
        {
            _inAppPurchaseCallback(null, response);
            _inAppPurchaseCallback = null;
        }

        if (callback != null)
        {
            callback(null, response);
        }

        if (product.IsIAP())
        {
            DeleteLocalPurchase(product.ID, receipt);
            // response.receipt is passed to analytics as the order ID with the revenue event.
            string ordId = response.receipt;
            AnalyticsManager.Instance.ReportRevenueEvent(product, ordId);
        }
    }

    /// <summary>
    /// Shares BuyProductCallback with useFreeTokens false and a null receipt, so no token counts
    /// are synced from the response.
    /// </summary>
    public void BuyPVPChestWithTimer(Product product, System.Action<ResponseError, ProductDropWrapper> callback)
    {
        CardManager.Instance.StorePreviousCardIds();
        ClientManager.Instance.ProductService.BuyPVPChestWithTimer(product.ID, (err, response) =>
        {
            BuyProductCallback(product, false, null, err, response, callback);
        });
    }

    /// <summary>
    /// Moves pending Android billing items into local storage as (product ID, token) records and
    /// clears the plugin's list. It then replays only the first stored purchase through
    /// CallBuyProduct. done runs on each path, and after the server answers when a replay is made.
    /// </summary>
    public void ValidateOldReceipts(System.Action done)
    {
        InAppPurchase_Android inAPP = (InAppPurchaseManager.Instance as InAppPurchase_Android);
        for (int i = 0; i < inAPP.itemList.Count; ++i)
        {
            Product p = FindProductByBundleId(inAPP.itemList[i].bundleId);
            if(p != null)
            {
                StoreLocalPurchase(p.ID, inAPP.itemList[i].token);
            }
        }
        inAPP.itemList.Clear();

        LocalPurchaseData data = GetLocalPurchases();
        if (data == null || data.Purchases == null || data.Purchases.Count <= 0)
        {
            done();
            return;
        }

        LocalPurchase lp = data.Purchases[0];
        // A stored purchase whose product is not loaded is skipped and stays in storage.
        if (!_productsMap.ContainsKey(lp.ProductId))
        {
            done();
            return;
        }

        Product product = _productsMap[lp.ProductId];

        // On success, the Android activity's ConsumeProduct is called with the bundle ID through
        // the Unity player bridge.
        CallBuyProduct(product, false, lp.Receipt, (err, res) =>
        {
            if (err == null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("ConsumeProduct", product.ProductBundleId);
            }

            done();
        });
    }

    public void IsFyberRewardsReady(string productId, System.Action<ResponseError> callback)
    {
        ClientManager.Instance.ProductService.IsFyberRewardsReady(productId, callback);
    }

    #endregion
    
    #region Local Purchases

    /// <summary>
    /// Deleting first prevents duplicate records. The new record is appended, so Purchases stays in
    /// insertion order and index 0 is the oldest remaining.
    /// </summary>
    public void StoreLocalPurchase(string productId, string receipt)
    {
        DeleteLocalPurchase(productId, receipt);

        LocalPurchaseData data = GetLocalPurchases();
        data.Purchases.Add(new LocalPurchase(productId, receipt));
        SaveLocalPurchases(data);
    }

    /// <summary>
    /// An entry is kept only when both its receipt and its product ID differ, so any record sharing
    /// either one is removed: deleting ("p1", "r1") also drops ("p1", "r9") and ("p2", "r1").
    /// </summary>
    private void DeleteLocalPurchase(string productId, string receipt)
    {
        LocalPurchaseData data = GetLocalPurchases();
        List<LocalPurchase> modifiedList = new List<LocalPurchase>();
        for (int i = 0; i < data.Purchases.Count; i++)
        {
            if (data.Purchases[i].Receipt != receipt && data.Purchases[i].ProductId != productId)
            {
                modifiedList.Add(data.Purchases[i]);
            }
        }
        data.Purchases = modifiedList;
        SaveLocalPurchases(data);
    }

    private LocalPurchaseData GetLocalPurchases()
    {
        // An empty or missing prefs value yields a fresh LocalPurchaseData; otherwise the stored
        // JSON is deserialized.
        string dataStr = EncryptedPlayerPrefs.GetString(LOCAL_PURCHASES_KEY);
        if (string.IsNullOrEmpty(dataStr))
        {
            return new LocalPurchaseData();
        }
        return JsonConvert.DeserializeObject<LocalPurchaseData>(dataStr);
    }

    private void SaveLocalPurchases(LocalPurchaseData data)
    {
        string dataStr = JsonConvert.SerializeObject(data);
        EncryptedPlayerPrefs.SetString(LOCAL_PURCHASES_KEY, dataStr);
    }

    #endregion

    #region formatters
    /// <summary>
    /// Remaining tokens, or a video-ad category, allow the buy regardless of price. Otherwise the
    /// balance in the product's currency must cover Price: SoftCurrency 450 against a price of 500
    /// gives false. Hard currency is checked against TotalPremiumCurrency, and in-app or
    /// unrecognised currencies return false.
    /// </summary>
    public bool UserCanBuy(Product product)
    {
        if (product.Tokens.Count > 0 || product.Tokens.Inventory > 0)
        {
            return true;
        }

        if (product.Category.Equals(ProductCategory.VIDEO_AD.ToString())) 
        {
            return true;
        }

        if (product.CurrencyType == BELNEZA.Client.Consumables.Types.SoftCurrency.GetHashCode())
        {
            return ClientManager.Instance.UserStat.SoftCurrency >= product.Price;
        }

        if (product.CurrencyType == BELNEZA.Client.Consumables.Types.HardCurrency.GetHashCode())
        {
            return ClientManager.Instance.UserStat.TotalPremiumCurrency >= product.Price;
        }

        if (product.CurrencyType == BELNEZA.Client.Consumables.Types.PrismCurrency.GetHashCode())
        {
            return ClientManager.Instance.UserStat.PrismCurrency >= product.Price;
        }

        return false;
    }
    #endregion

    #region Prism Shop
    public void GetPrismShop(System.Action<ResponseError, BELNEZA.Client.Model.PrismShop> callback)
    {
        // Routes through PrismCallback, so a successful fetch replaces _prismShop and can raise
        // the new-shop notification.
        ClientManager.Instance.ProductService.GetPrismShop((err, prism) =>
        {
            PrismCallback(err, prism, callback);
        });
    }

    public void BuyPrismShopItem(BELNEZA.Client.Model.PrismShopItem item, System.Action<ResponseError, BELNEZA.Client.Model.PrismShop> callback)
    {
        ClientManager.Instance.ProductService.BuyPrismShopItem(item, (err, prism) =>
        {
            if(err != null)
            {
                callback(err, null);
                return;
            }
            // The bought item is applied locally as a drop before the cached shop is updated and
            // listeners are notified.
            Consumables.UpdateClientWithDrops(new List<IConsumable>() { item }, "prismshop_buy");

            PrismCallback(err, prism, callback);
            if (err == null)
            {
                GameEventsManager.Instance.BroadcastMessage("PRODUCT_PURCHASE_SUCCESSFUL");
            }
            else
            {
                GameEventsManager.Instance.BroadcastMessage("PRODUCT_PURCHASE_FAILED");
            }

        });
    }

    public void BuyMultiplePrismShopItems(BELNEZA.Client.Model.PrismShopItem item, System.Action<ResponseError, BELNEZA.Client.Model.PrismShop> callback)
    {
        // MaxQuantity is captured before the request and written to Quantity after success, so the
        // applied drop counts the whole batch.
        int quantityToBuy = item.MaxQuantity;
        ClientManager.Instance.ProductService.BuyMultiplePrismShopItems(item, (err, prism) =>
        {
            if(err != null)
            {
                callback(err, null);
                return;
            }
            item.Quantity = quantityToBuy;
            Consumables.UpdateClientWithDrops(new List<IConsumable>() { item }, "prismshop_multiplebuy");

            PrismCallback(err, prism, callback);
            if (err == null)
            {
                GameEventsManager.Instance.BroadcastMessage("PRODUCT_PURCHASE_SUCCESSFUL");
            }
            else
            {
                GameEventsManager.Instance.BroadcastMessage("PRODUCT_PURCHASE_FAILED");
            }

        });
    }

    public void PayToRefreshPrismShop(System.Action<ResponseError, BELNEZA.Client.Model.PrismShop> callback)
    {
        // A paid refresh shares PrismCallback, so a successful refresh replaces _prismShop like a
        // normal fetch.
        ClientManager.Instance.ProductService.PayToRefreshPrismShop((err, prism) =>
        {
            PrismCallback(err, prism, callback);
        });
    }

    public void PurchaseEssence(int essenceQuantity, System.Action<ResponseError> callback)
    {
        ClientManager.Instance.ProductService.PurchaseEssence(essenceQuantity, callback);
    }

    /// <summary>
    /// Shared by the prism shop calls. On error the cache is left as is and callback gets only the
    /// error; on success the shop is cached before callback runs.
    /// </summary>
    private void PrismCallback(ResponseError error, BELNEZA.Client.Model.PrismShop prism, System.Action<ResponseError, BELNEZA.Client.Model.PrismShop> callback)
    {
        if (error != null)
        {
            callback(error, null);
            return;
        }

        UpdatePrismShop(prism);
        callback(null, prism);
    }

    /// <summary>
    /// A null shop keeps the previous one. Unlike the specials badge, the first shop seen for a
    /// user only records ExpiresAt. Later shops raise "NewPrismShop" only when their ExpiresAt is
    /// greater, so an equal or earlier value is ignored.
    /// </summary>
    private void UpdatePrismShop(BELNEZA.Client.Model.PrismShop shop)
    {
        if (shop == null)
        {
            return;
        }
        _prismShop = shop;

        string key = BELNEZA.Client.ClientManager.Instance.User.Id + "_LAST_PRISM_SHOP_EXPIRES_AT";
        if (PlayerPrefs.HasKey(key))
        {
            float lastTime = PlayerPrefs.GetFloat(key);
            if (shop.ExpiresAt > lastTime)
            {
                NotificationsManager.Instance.StoreNewNotification(NotificationType.STORE, "NewPrismShop", null);
                PlayerPrefs.SetFloat(key, (float)shop.ExpiresAt);
                PlayerPrefs.Save();
            }
        }
        else
        {
            PlayerPrefs.SetFloat(key, (float)shop.ExpiresAt);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region formatter

    /// <summary>
    /// Inline sprite tags for the currency sprite sheet, placed before the price text by
    /// FormatPrice.
    /// </summary>
    private const string ICON_SC = "<sprite=\"currency\" index=0>";

    private const string ICON_PC = "<sprite=\"currency\" index=2>";
    private const string ICON_PRISM = "<sprite=\"currency\" index=4>";

    /// <summary>
    /// With tokens remaining, the price is replaced by the localized free label and the total, e.g.
    /// "Free (3)" when the label reads Free. In-app products ignore that text and show the store's
    /// localized price, or "$" + Price + " USD", such as "$4.99 USD", before ProductInfo arrives.
    /// </summary>
    public string FormatPrice(Product p)
    {
        string priceVal = string.Empty;
        if(p != null && p.Tokens != null && p.Tokens.Total > 0)
        {
            priceVal = LocalizationManager.Instance.Localize("ID_BUTTON_FREE") + " (" + p.Tokens.Total + ")";
        }
        else
        {
            priceVal = p.Price.ToString();
        }

        string result = string.Empty;
        // The int CurrencyType is cast back to the enum so each currency picks its icon;
        // unrecognised values show the bare text.
        switch((BELNEZA.Client.Consumables.Types)p.CurrencyType)
        {
            case BELNEZA.Client.Consumables.Types.SoftCurrency:
                result = ICON_SC + priceVal;
                break;
            case BELNEZA.Client.Consumables.Types.HardCurrency:
                result = ICON_PC + priceVal;
                break;
            case BELNEZA.Client.Consumables.Types.PrismCurrency:
                result = ICON_PRISM + priceVal;
                break;
            case BELNEZA.Client.Consumables.Types.InAppPurchase:
                if(p.CurrencyType == BELNEZA.Client.Consumables.Types.InAppPurchase.GetHashCode()) 
                {
                    if(p.ProductInfo == null) {
                        result = "$" + p.Price + " USD";
                    } else {
                        result = p.ProductInfo.price;
                    }
                }
                break;
            default:
                result = priceVal;
                break;
        }

        return result;
    }

    /// <summary>
    /// Product instances use the overload above. Other IGenericProduct types have no in-app case,
    /// so an in-app currency shows only the number.
    /// </summary>
    public string FormatPrice(IGenericProduct genericProduct)
    {
        Product p = genericProduct as Product;
        if(p != null)
        {
            return FormatPrice(p);
        }

        string priceVal = genericProduct.GenericProductPrice.ToString();

        string result = string.Empty;
        switch(genericProduct.GenericProductCurrencyType)
        {
            case BELNEZA.Client.Consumables.Types.SoftCurrency:
                result = ICON_SC + priceVal;
                break;
            case BELNEZA.Client.Consumables.Types.HardCurrency:
                result = ICON_PC + priceVal;
                break;
            case BELNEZA.Client.Consumables.Types.PrismCurrency:
                result = ICON_PRISM + priceVal;
                break;
            default:
                result = priceVal;
                break;
        }

        return result;
    }

    #endregion

    #region fyber

     /// <summary>
     /// _fyberRequestProductId is overwritten on each request, so a reward poll checks the most
     /// recent ad. pub0 carries the product ID and pub1 the platform. Music stops only for rewarded
     /// video; the fail, no-ad, finish and native-error handlers resume it.
     /// </summary>
     public void RequestAd( string productId, bool offerWall = false )
    {
        _fyberRequestProductId = productId;
        if (offerWall)
        {
            OfferWallRequester.Create( )
            .AddParameter("pub0", productId)
                .AddParameter("pub1", BELNEZA.Client.ClientManager.Instance.Platform())
            .Request( );
        }
        else
        {
            AudioManager.Instance.StopMusic();
            RewardedVideoRequester.Create( )
            .AddParameter("pub0", productId)
                .AddParameter("pub1", BELNEZA.Client.ClientManager.Instance.Platform())
            .Request( );
        }
    }

    /// <summary>
    /// The plugin events are static, so they are subscribed while enabled and removed in OnDisable,
    /// which keeps a disabled or destroyed manager from receiving them.
    /// </summary>
    public void OnEnable()
    {
        FyberCallback.RequestFail += RequestFail;
        FyberCallback.AdNotAvailable += AdNotAvailable;
        FyberCallback.AdAvailable += AdAvailable;
        FyberCallback.AdStarted += AdStarted;
        FyberCallback.AdFinished += AdFinished;
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
    }

    public void OnDisable()
    {
        FyberCallback.RequestFail -= RequestFail;
        FyberCallback.AdNotAvailable -= AdNotAvailable;
        FyberCallback.AdAvailable -= AdAvailable;
        FyberCallback.AdStarted -= AdStarted;
        FyberCallback.AdFinished -= AdFinished;
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
    }

    /// <summary>
    /// A request failure, like a missing ad or a native error, answers _fyberCallback with (null,
    /// null): no reward and no error.
    /// </summary>
    private void RequestFail(RequestError error)
    {
        AudioManager.Instance.ResumeLastMusicAudio();
        Debug.Log("OnRequestError: " + error.Description);
        _fyberCallback(null, null);
    }

    public void AdNotAvailable(AdFormat ad)
    {
        AudioManager.Instance.ResumeLastMusicAudio();
        Debug.Log("No video available");
        _fyberCallback(null, null);
    }

    /// <summary>
    /// Plays the ad as soon as it is available, with no further user action.
    /// </summary>
    public void AdAvailable(Ad ad)
    {
        ad.Start();
    }

    /// <summary>
    /// Records an impression event each time an ad starts playing.
    /// </summary>
    public void AdStarted(Ad ad)
    {
        AnalyticsManager.Instance.ReportActivityEvent("nx_ad_impression", "placeholder");
    }

    /// <summary>
    /// Only a "CLOSE_FINISHED" result starts reward polling; a null result, a null message or any
    /// other message answers (null, null). A null callback is replaced with a no-op so that polling
    /// has something to answer.
    /// </summary>
    public void AdFinished(AdResult adResult)
    {
        AudioManager.Instance.ResumeLastMusicAudio();
        AnalyticsManager.Instance.ReportActivityEvent("nx_ad_engagement", "placeholder");
        if(adResult == null || adResult.Message == null)
        {
            _fyberCallback(null, null);
            return;
        }

        if(_fyberCallback == null)
        {
            _fyberCallback = (err, res) =>{};
        }

        if (adResult.Message.Equals("CLOSE_FINISHED"))
        {
            WaitForAdRewards(0);
            return;
        }
        _fyberCallback(null, null);
    }

    /// <summary>
    /// Polls the server for attempts 0 through MaxServerAttempts, waiting WaitSeconds before each
    /// check. With 3 and 2 that is up to four checks over about 8 seconds. An error schedules the
    /// next attempt, success answers with an empty ProductDropWrapper, and running out answers
    /// ResponseError.TimedOut().
    /// </summary>
    public void WaitForAdRewards(int attempt)
    {
        if(attempt > FyberUtils.MaxServerAttempts())
        {
            AudioManager.Instance.ResumeLastMusicAudio();
            _fyberCallback(ResponseError.TimedOut(), null);
            return;
        }

        EasyTimer.SetTimeout(()=>
        {
            // The timer callback is queued onto the main thread before the server check runs, so
            // the audio calls and _fyberCallback run there too.
            MainThreadManager.Instance.QueueEvent(()=>
            {
                IsFyberRewardsReady(_fyberRequestProductId, (err) =>
                {
                    if(err != null)
                    {
                        WaitForAdRewards(attempt+1);
                        return;
                    }
                    AudioManager.Instance.ResumeLastMusicAudio();
                    _fyberCallback(null, new ProductDropWrapper());
                });
            });
        }, FyberUtils.WaitSeconds() * 1000);
    }

    public void OnNativeExceptionReceivedFromSDK(string message)
    {
        AudioManager.Instance.ResumeLastMusicAudio();
        _fyberCallback(null, null);
    }

    #endregion

    /// <summary>
    /// Request callback that starts an available ad at once and shows the generic error message
    /// when no ad is available or the request fails. It answers no store callback.
    /// </summary>
    public class FyberRewardVideoCallback : RequestCallback
    {
        public void OnAdAvailable(Ad ad)
        {
            ad.Start();
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            ClientErrorManager.ShowErrorMessage("ID_ERROR_PROCESSING_REQUEST");
        }

        public void OnRequestError(RequestError error)
        {
            ClientErrorManager.ShowErrorMessage("ID_ERROR_PROCESSING_REQUEST");
        }
    }
}
