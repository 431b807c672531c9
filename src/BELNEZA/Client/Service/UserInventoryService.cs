/*
 * Wraps the inventory endpoints: fetch, sell, craft a gem and use a potion. Each method builds a
 * small request object, or none for the fetch, and sends it through ClientManager.Instance.Client.
 * The handler passes (error, null) on failure or (null, result) on success. The sell and craft
 * calls return the whole updated Inventory. The potion call returns a response object that wraps
 * the inventory.
 */
#pragma warning disable 1591
using System;
using BELNEZA.Client.Model;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
    public class UserInventoryService
    {
        /// <summary>
        /// A plain GET on /inventory with no body; the unwrapped Inventory goes to the caller.
        /// </summary>
        public void GetInventory(Action<ResponseError, Inventory> callback)
        {
            ClientManager.Instance.Client.At("/inventory").Get<OZResponseWrapper<Inventory>>(
            delegate (BELNEZA.Client.ResponseError err, OZResponseWrapper<Inventory> res)
            {
                if (err != null)
                {
                    callback(err, null);
                    return;
                }
                else
                {
                    callback(null, res.result);
                }
            });
        }

        /// <summary>
        /// Posts the item id and quantity as item_id and qty. The reply is the inventory after the
        /// sale, not just the sold item.
        /// </summary>
        public void SellItem(string itemId, int quantity, Action<ResponseError, Inventory> callback)
        {
            var request = new SellItemRequest();
            request.item_id = itemId;
            request.qty = quantity;
            ClientManager.Instance.Client.At("/inventory/sell").Body(request).Post<OZResponseWrapper<Inventory>>(
            delegate (BELNEZA.Client.ResponseError err, OZResponseWrapper<Inventory> res)
            {
                if (err != null)
                {
                    callback(err, null);
                    return;
                }
                else
                {
                    callback(null, res.result);
                }
            });
        }

        /// <summary>
        /// Same flow as SellItem on the gem craft route, with gem_id in place of item_id.
        /// </summary>
        public void CraftGem(string gemId, int quantity, Action<ResponseError, Inventory> callback)
        {
            var request = new CraftGemRequest();
            request.gem_id = gemId;
            request.qty = quantity;
            ClientManager.Instance.Client.At("/inventory/gem/craft").Body(request).Post<OZResponseWrapper<Inventory>>(
                delegate (BELNEZA.Client.ResponseError err, OZResponseWrapper<Inventory> res)
                {
                    if (err != null)
                    {
                        callback(err, null);
                        return;
                    }
                    else
                    {
                        callback(null, res.result);
                    }
                });
        }

        /// <summary>
        /// Unlike the other methods here, the result is a UsePotionResponse, so the caller reads
        /// the new inventory from its Inventory field.
        /// </summary>
        public void UsePotion(string potionId, String targetId, Action<ResponseError, UsePotionResponse> callback)
        {
            var request = new UsePotionRequest();
            request.potion_id = potionId;
            request.target_id = targetId;

            ClientManager.Instance.Client.At("/inventory/potion/use").Body(request).Post<OZResponseWrapper<UsePotionResponse>>(
            delegate (BELNEZA.Client.ResponseError err, OZResponseWrapper<UsePotionResponse> res)
            {
                if (err != null)
                {
                    callback(err, null);
                    return;
                }
                else
                {
                    callback(null, res.result);
                }
            });
        }
    }

    #region Request/Response Classes

    /// <summary>
    /// These request classes have no attributes, so their fields serialize under the names written:
    /// item_id, gem_id, potion_id, target_id and qty.
    /// </summary>
    public class SellItemRequest
    {
        public string item_id;
        public int qty;
    }

    public class CraftGemRequest
    {
        public string gem_id;
        public int qty;
    }

    public class UsePotionRequest
    {
        public string potion_id;
        public string target_id;
    }

    /// <summary>
    /// Reads the updated inventory from the "inventory" key of the potion reply.
    /// </summary>
    public class UsePotionResponse
    {
        [JsonProperty("inventory")]
        public Inventory Inventory;
    }

    #endregion
}
