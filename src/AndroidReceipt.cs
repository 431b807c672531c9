/*
 * Fills an Android in-app purchase receipt from a JSON wrapper. ParseReceipt reads the nested
 * purchaseInfo value and copies its keys onto these fields through their JsonProperty names.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class AndroidReceipt  : Receipt
{
    //IGC Constructed from the Android IAB receipt info
    [JsonProperty("purchaseTime")]
    public long purchaseTime;
    [JsonProperty("purchaseState")]
    public int purchaseState;
    
    [JsonProperty("notificationId")]
    public string notificationId = string.Empty;
    [JsonProperty("orderId")]
    public string orderId = string.Empty;
    [JsonProperty("packageName")]
    public string packageName = string.Empty;
    [JsonProperty("productId")]
    public string productId = string.Empty;

    public void ParseReceipt(string s)
    {
        try
        {
            JObject jo = JObject.Parse(s);
            string purchaseInfo = jo["purchaseInfo"].ToString();
            JsonConvert.PopulateObject(purchaseInfo, this);
        }
        catch
        {
            // Malformed JSON or a missing purchaseInfo key ends up here, and the fields keep their
            // earlier values. Unset strings stay empty rather than null.
            Debug.LogError("AndroidReceipt: Unable to parse Receipt");
        }

    }
}
