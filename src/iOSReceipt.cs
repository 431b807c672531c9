/*
 * Holds one iOS purchase receipt under the JSON keys named on its fields. Ids and millisecond
 * timestamps are kept as long, and the date and id strings default to empty.
 */
using Newtonsoft.Json;
using UnityEngine;

public class iOSReceipt : Receipt{
    [JsonProperty("original_transaction_id")]
    public long original_transaction_id;
    [JsonProperty("original_purchase_date_ms")]
    public long original_purchase_date_ms;
    [JsonProperty("transaction_id")]
    public long transaction_id;
    [JsonProperty("quantity")]
    public int quantity;
    [JsonProperty("purchase_date_ms")]
    public long purchase_date_ms;
    [JsonProperty("item_id")]
    public long item_id;

    [JsonProperty("original_purchase_date_pst")]
    public string original_purchase_date_pst = string.Empty;
    [JsonProperty("product_id")]
    public string product_id = string.Empty;
    [JsonProperty("purchase_date")]
    public string purchase_date = string.Empty;
    [JsonProperty("original_purchase_date")]
    public string original_purchase_date = string.Empty;
    [JsonProperty("purchase_date_pst")]
    public string purchase_date_pst = string.Empty;
    [JsonProperty("bid")]
    public string bid = string.Empty;


    /// <summary>
    /// Logs the raw input, then reads it as a long transaction id. If it is not a whole number,
    /// TryParse sets transaction_id to 0, and that value is logged.
    /// </summary>
    public void ParseReceipt(string s){
        Debug.Log("RECEIPT = " + s);
        long.TryParse(s,out transaction_id);
        Debug.Log("Value Transaction Id = " + transaction_id);
    }
}
