/*
 * Base of a persistent in-app purchase singleton; most virtual hooks here are empty and the
 * Android subclass supplies the behaviour. Initialize builds a fresh GameObject carrying that
 * subclass, whose Awake sets Instance and keeps the object across scene loads. Callers use
 * InAppPurchaseAvailable before buying.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using Newtonsoft.Json;

public class InAppPurchaseManager : MonoBehaviour
{

    /// <summary>
    /// Set by the component that last ran Awake; null until Initialize has created one.
    /// </summary>
    protected static InAppPurchaseManager _instance;
    public bool _isBillingAvailable = false;
    public bool _isBillingInitialized = false;
    /// <summary>
    /// Keyed by product id; filled by the subclass when the store answers.
    /// </summary>
    protected Dictionary<string, ProductInfo> productList = new Dictionary<string, ProductInfo>();

    //Create a singleton object as we want it to persist
    public static InAppPurchaseManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool IsBillingAvailable
    {
        get
        {
            return _isBillingAvailable;
        }
    }

    public Dictionary<string, ProductInfo> ProductList
    {
        get
        {
            return productList;
        }
    }

    /// <summary>
    /// Field names follow the JsonProperty attributes, so price_val reads the JSON "price" and
    /// price reads "product_price".
    /// </summary>
    public class ProductInfo
    {
        //Store the product info from device
        [JsonProperty("price")]
        public float price_val = 0;
        [JsonProperty("id")]
        public string id = String.Empty;
        [JsonProperty("product_locTitle")]
        public string locTitle = String.Empty;
        [JsonProperty("product_locDesc")]
        public string locDesc = String.Empty;
        [JsonProperty("product_price")]
        public string price = String.Empty;
        [JsonProperty("price_currency_code")]
        public string currency = String.Empty;
    }

    //Initialize will start the InAppPurchaseManager
    public static void Initialize(string key = null)
    {
        // Each call destroys any object already named InAppPurchaseManager and builds a new one.
        GameObject InAppPurchaseManager = GameObject.Find("InAppPurchaseManager");
        if (null != InAppPurchaseManager)
        {
            Destroy(InAppPurchaseManager);
            InAppPurchaseManager = null;
        }
        if (InAppPurchaseManager == null)
        {
            InAppPurchaseManager = new GameObject();
            InAppPurchaseManager.name = "InAppPurchaseManager";
            // AddComponent on an active object runs Awake at once, so Instance already refers to
            // this component when StartInAppManager runs.
            var access = InAppPurchaseManager.AddComponent(typeof(InAppPurchase_Android)) as InAppPurchase_Android;
            access.StartInAppManager(key);
        }
    }
    //This method will be called in case of errors while
    //buying an item.
    public virtual void FailedTransation(string result)
    {
    }

    //Awake is called when this object is created.
    void Awake()
    {

        _instance = this;
        //Don't destroy this object when the scene changes.
        //It needs to persist throughout the game.
        DontDestroyOnLoad(this);
    }
   
    public virtual void PurchaseItem(Product product)
    {
    }

    /// <summary>
    /// This base version makes no request: it invokes the callback immediately and leaves
    /// ProductList unchanged.
    /// </summary>
    public virtual void GetProducts(List<string> products, Action cb = null)
    {
        var InAppPurchaseManager = GameObject.Find("InAppPurchaseManager");
        if (null != cb) cb.Invoke();
    }

    public virtual void SetTempKey(string key)
    {

    }

    public virtual void Restore()
    {
    }

    public virtual void CacheOldProducts(string info)
    {

    }

    public virtual void UpdateProductByBundleId(string bundleId)
    {

    }



    public static bool InAppPurchaseAvailable()
    {
        // False until a manager exists and its subclass has reported billing as available.
        return Instance != null && Instance.IsBillingAvailable;
    }
}
