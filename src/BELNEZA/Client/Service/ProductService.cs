/*
 * Wraps the product, store, prism shop, chest, subscription and essence endpoints in callback
 * methods. Each method builds a request on ClientManager.Instance.Client with At, optionally Body
 * and AnalyticsTarget, then Get or Post with a typed wrapper. Every handler keeps one rule: on
 * error the callback gets the error and a null result; otherwise it gets a null error and the
 * unwrapped result. No state is kept between calls.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using BELNEZA.Client.Model;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
	public class ProductService
	{
		/// <summary>
		/// Unwraps two levels: the OZ wrapper's result is a ProductWrapper, and only its Products
		/// list goes to the caller.
		/// </summary>
		public void List (Action<ResponseError, List<Product>> callback)
		{
			ClientManager.Instance.Client
				.At ("/products")
				.Get<OZResponseWrapper<ProductWrapper>> (
			delegate (ResponseError err, OZResponseWrapper<ProductWrapper> res) {
					if (err != null) {
						callback (err, null);
					} else {
						callback (err, res.result.Products);
					}
				});
		}

		/// <summary>
		/// One GET on /store returns both the product list and the prism shop together, as a
		/// StoreResponse.
		/// </summary>
		public void GetProductsAndPrismShop (Action<ResponseError, StoreResponse> callback)
		{
			ClientManager.Instance.Client
				.At ("/store")
				.Get<OZResponseWrapper<StoreResponse>> (
			delegate (ResponseError err, OZResponseWrapper<StoreResponse> res) {
					if (err != null) {
						callback (err, null);
					} else {
						callback (err, res.result);
					}
				});
		}

		/// <summary>
		/// Sends the product id, an optional purchase receipt and the free-token flag in one
		/// BuyProductRequest. The product id is also passed to AnalyticsTarget.
		/// </summary>
		public void Buy (string productId, bool useFreeTokens, string receipt, Action<ResponseError, ProductDropWrapper> callback)
		{
			var request = new BuyProductRequest ();
			request.productId = productId;
			request.receipt = receipt;
			request.free_token = useFreeTokens;

			ClientManager.Instance.Client
				.At ("/products/buy")
				.Body (request)
				.AnalyticsTarget(productId)
				.Post<OZResponseWrapper<ProductDropWrapper>> (
				delegate (ResponseError err, OZResponseWrapper<ProductDropWrapper> res) {
					// The else branch passes err on, which is null there, so this matches the
					// other methods' (null, result) rule.
					if (err != null) {
						callback (err, null);
					} else {
						callback (err, res.result);
					}
				});
		}

		/// <summary>
		/// Only productId is set, so the body carries a null receipt and free_token false.
		/// </summary>
		public void BuyPVPChestWithTimer (string productId, Action<ResponseError, ProductDropWrapper> callback)
		{
			var request = new BuyProductRequest ();
			request.productId = productId;
			ClientManager.Instance.Client.At ("/products/chest/timer/buy").Body (request)
				.AnalyticsTarget(productId)
				.Post<OZResponseWrapper<ProductDropWrapper>> (
				delegate (ResponseError err, OZResponseWrapper<ProductDropWrapper> res) {
					if (err != null) {
						callback (err, null);
					} else {
						callback (err, res.result);
					}
				});
		}

		/// <summary>
		/// Posts with no body; the endpoint alone decides what is claimed.
		/// </summary>
		public void ClaimStarChest (Action<ResponseError, ProductDropWrapper> callback)
		{
			ClientManager.Instance.Client.At ("/products/star-chest/claim").Post<OZResponseWrapper<ProductDropWrapper>> (
			delegate (ResponseError err, OZResponseWrapper<ProductDropWrapper> res) {
				if (err != null) {
					callback (err, null);
				} else {
					callback (err, res.result);
				}
			});
		}

		/// <summary>
		/// Uses a dictionary under the key "product_id", not BuyProductRequest, whose field
		/// serializes as "productId".
		/// </summary>
		public void ClaimSubscription (string productId, Action<ResponseError, ProductDropWrapper> callback)
		{
			var request = new Dictionary<string, string> ();
			request ["product_id"] = productId;
			ClientManager.Instance.Client.At ("/products/subscription/claim").Body (request).Post<OZResponseWrapper<ProductDropWrapper>> (
			delegate (ResponseError err, OZResponseWrapper<ProductDropWrapper> res) {
				if (err != null) {
					callback (err, null);
				} else {
					callback (err, res.result);
				}
			});
		}

		public void GetPrismShop (Action<ResponseError, PrismShop> callback)
		{
			ClientManager.Instance.Client.At ("/products/prism/get").Get<OZResponseWrapper<PrismShop>> (
				delegate (BELNEZA.Client.ResponseError err, OZResponseWrapper<PrismShop> res) {
					if (err != null) {
						callback.Invoke (err, null);
					} else {
						callback.Invoke (null, res.result);
					}
				});
		}

		/// <summary>
		/// Same request shape and callback as GetPrismShop, on the refresh route; the caller gets
		/// the shop as returned after the refresh.
		/// </summary>
		public void PayToRefreshPrismShop (Action<ResponseError, PrismShop> callback)
		{
			ClientManager.Instance.Client.At ("/products/prism/refresh").Get<OZResponseWrapper<PrismShop>> (
				delegate (BELNEZA.Client.ResponseError err, OZResponseWrapper<PrismShop> res) {
					if (err != null) {
						callback.Invoke (err, null);
					} else {
						callback.Invoke (null, res.result);
					}
				});
		}

		/// <summary>
		/// The item object itself is the body, so every serializable field of it is sent, including
		/// BuyMulti. Its GetID() value is the analytics target.
		/// </summary>
		public void BuyPrismShopItem (PrismShopItem item, Action<ResponseError, PrismShop> callback)
		{
			ClientManager.Instance.Client.At ("/products/prism/item/buy").Body (item).AnalyticsTarget(item.GetID()).Post<OZResponseWrapper<PrismShop>> (
			delegate (ResponseError err, OZResponseWrapper<PrismShop> res) {
				if (err != null) {
					callback.Invoke (err, null);
				} else {
					callback.Invoke (null, res.result);
				}
			});
		}

		/// <summary>
		/// Only the error reaches the callback; the response wrapper is discarded, so the caller
		/// learns only whether an error came back.
		/// </summary>
		public void IsFyberRewardsReady(string productId, Action<ResponseError> callback)
		{
			var request = new Dictionary<string, string> ();
			request ["productId"] = productId;
			ClientManager.Instance.Client.At ("/products/video-ad/ready").AnalyticsTarget(productId).Background().Body (request).Post<BaseResponseWrapper> (
				delegate (BELNEZA.Client.ResponseError err, BaseResponseWrapper res) {
					callback.Invoke (err);
				});
		}

		public void BuyMultiplePrismShopItems (PrismShopItem item, Action<ResponseError, PrismShop> callback)
		{
			// Mutates the caller's item, so the flag stays true on that instance for any later
			// BuyPrismShopItem call with it.
			item.BuyMulti = true;
			BuyPrismShopItem (item, callback);
		}

		public void PurchaseEssence (int essenceQuantity, Action<ResponseError> callback)
		{
			var body = new Dictionary<string, object> ();
			// The quantity goes under "qty" as an int. The fixed string "essence" is the analytics
			// target for every call.
			body ["qty"] = essenceQuantity;
			ClientManager.Instance.Client.At ("/products/essence").Body (body).AnalyticsTarget("essence").Post<BaseResponseWrapper> (
			delegate (ResponseError err, BaseResponseWrapper res) {
				if (err != null) {
					callback.Invoke (err);
				} else {
					callback.Invoke (null);
				}
			});
		}

		public void StartPVPChestTimer (string recipeId, string productId, Action<ResponseError> callback)
		{
			// Object-valued dictionary carrying both ids under snake_case keys; the callback gets
			// only the error or null.
			var request = new System.Collections.Generic.Dictionary<string, object> ();
			request ["recipe_id"] = recipeId;
			request ["product_id"] = productId;

			ClientManager.Instance.Client.At ("/products/timer/start").Body (request).Post<BaseResponseWrapper> (
				delegate (ResponseError err, BaseResponseWrapper res) {
					if (err != null) {
						callback (err);
					} else {
						callback (null);
					}
				});
		}
	}

    #region Request/Response Classes

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft writes the fields under their own names:
    /// productId, receipt, free_token.
    /// </summary>
    public class BuyProductRequest
	{
		public string productId;
		public string receipt;
		public bool free_token;
	}

	/// <summary>
	/// Its single field serializes under the name _uid.
	/// </summary>
	public class BuyPrismProductRequest
	{
		public int _uid;
	}

    /// <summary>
    /// Reply of the /store call: the product list under "products" and the prism shop under
    /// "prism_shop".
    /// </summary>
    public class StoreResponse
    {
        [JsonProperty("products")]
        public List<Product> Products;

        [JsonProperty("prism_shop")]
        public PrismShop PrismShop;
    }
    #endregion
}
