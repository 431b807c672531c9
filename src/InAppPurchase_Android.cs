using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Calls Android activity methods and receives results through the methods named as callbacks,
/// which run on the main thread.
/// </summary>
public class InAppPurchase_Android : InAppPurchaseManager
{
    public class ItemsToRestore
    {
        public string bundleId = string.Empty;
        public string token = string.Empty;
    }

    private Product _product;
    private bool done = false;
    private Action productRequestCallback;

    public List<ItemsToRestore> itemList = new List<ItemsToRestore>();

    //Start the InAppManager
    //This fuction will Initialize the InAppPurchase process
    public void StartInAppManager(string key)
    {
        // Billing is reported unavailable until BillingReady arrives.
        srcKey = key;
        _isBillingAvailable = false;
        var k = XORCrypt("XOR_KEY_PLACEHOLDER", DecryptBase64(key));
        
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        // The decoded value is passed to the activity's InitializeIAB method.
        obj_Activity.Call("InitializeIAB", k);
        k = null;
    }

    //BillingReady this call back Event will be called once the billing is initialized from Plugin (Dll), start querying the inventory in market
    void BillingReady(string result)
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Availability comes from the activity. The result string only decides whether initial
        // products are queried.
        _isBillingAvailable = obj_Activity.Call<bool> ("IsBillingAvailable");
        if (result == "true")
        {
            obj_Activity.Call("GetInitialProducts");
        }
        else
        {
            StartupProductsReady("false");
        }
    }

    //This call back event will we called once the billing initialization is complete and will return true of false
    //and List of products available for sale
    void StartupProductsReady (string result)
    {
        // Set whatever the result, so it marks that startup finished, not that it succeeded.
        _isBillingInitialized = true;
    }

    public override void GetProducts(List<string> products, Action cb = null)
    {
        // Only one pending request is kept. A second call before the reply replaces the first
        // callback.
        productRequestCallback = cb;
        productList.Clear();
        // Without billing, the callback runs with an empty product list.
        if (!_isBillingAvailable)
        {
            if (null != productRequestCallback)
            {
                productRequestCallback();
            }
            return;
        }
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        var prods = JsonConvert.SerializeObject(products);
        obj_Activity.Call("GetProducts", prods);
    }

    //This callback event gives a list of products with its meta data like Locale Description, Locale Title, ProductID etc
    public void ProductCallback(string s)
    {
        WindowsManager.HideThrobber("server_throbber");
        //Parse the received response to get exact list of products.
        //Using these data bind them in the game button and send the appropriate productID for buy
        if (s.Contains("Error"))
        {   
            if (null != productRequestCallback)
            {
                productRequestCallback();
            }
            return;
        }
        productList.Clear();

        List<ProductInfo> infos = new List<ProductInfo>();
        // Parsed as a JSON array of ProductInfo.
        JsonConvert.PopulateObject(s, infos);

        for (int i = 0; i < infos.Count; i++)
        {
            // The store reports prices in micro-units, e.g. 1990000 becomes 1.99.
            infos[i].price_val /= 1000000.0f;
            // A duplicate product id throws from Dictionary.Add.
            productList.Add(infos[i].id, infos[i]);
        }

        if (null != productRequestCallback)
        {
            productRequestCallback();
        }
    }

    public override void PurchaseItem(Product product)
    {
        WindowsManager.HideThrobber("server_throbber");
        if (!_isBillingAvailable) return;
        _product = product;
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        obj_Activity.Call("PurchaseProduct", product.ProductBundleId);
    }

    public override void CacheOldProducts(string info)
    {
        JObject ojj = JObject.Parse(info);
        String encPurchaseInfo = ((object)ojj["purchaseInfo"]).ToString();
        AndroidReceipt aPurchase = JsonConvert.DeserializeObject<AndroidReceipt>(encPurchaseInfo);
        var item = new ItemsToRestore();
        item.bundleId = aPurchase.productId;
        // The whole purchase JSON is kept base64-encoded as the token for later restore.
        item.token = EncryptBase64(info);
        itemList.Add(item);
    }

    //This call back will be called once the product is purchased.
    //The result will be either success or failure.
    public void PurchaseCallback(string info)
    {
        WindowsManager.HideThrobber("server_throbber");
        //Result Could be SUCCESS or FAILURE
        //Based on purchase status from the Purchase CallBack response do the appropriate action to allow content
        if (info.Contains("Error") || info.Contains("Cancel"))
        {
            ProductsManager.Instance.PurchaseFailed(info);
            return;
        }
        // Reset before validation, so the coroutine waits for this purchase's server reply.
        done = false;
        //do a call to verify purchased token online
        StartCoroutine(RunValidation(info));
    }


    public override void Restore()
    {
    }

    System.Collections.IEnumerator RunValidation(string receiptData)
    {
        WindowsManager.HideThrobber("server_throbber");
        if (!_isBillingAvailable) yield break;
        // Validates using the product saved by the last PurchaseItem call, so overlapping
        // purchases would share it.
        ProductsManager.Instance.CallBuyProduct(_product, false, EncryptBase64(receiptData), (err, drops) =>
        {
            done = true;
        });
        // Waits until the server callback fires, whether it reports an error or success.
        while (!done)
        {
            yield return null;
        }
    }

    private static string srcKey = String.Empty;

    /// <summary>
    /// XORs each character of key with pass, cycling through pass. Output length equals key length;
    /// an empty pass throws.
    /// </summary>
    public static string XORCrypt(string pass, string key)
    {
        String res = String.Empty;
        for (int i = 0; i < key.Length; i++)
            res += (char)(key[i] ^ pass[i % pass.Length]);
        return res;
    }

    public static string EncryptBase64(string data)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
    }

    public static string DecryptBase64(string data)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(data));
    }
}
