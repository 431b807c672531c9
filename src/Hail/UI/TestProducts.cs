/*
 * Stands in for the store service by registering itself as IStoreProvider in Awake. It fills
 * ProductList by parsing the "products" TextAsset from Resources as a StoreResponse with
 * Newtonsoft.Json. GetStore loads synchronously and then reports success with a null error, and
 * the Products getter loads again whenever the list is null or empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Keystone.Services;
using UnityEngine;

namespace Hail.UI
{
	public class TestProducts : MonoBehaviour, IStoreProvider
	{
		private const bool _storeResponse = false;
		public List<Product> ProductList = new List<Product>();
		private PrismShop _prismShop = new PrismShop();

		public void GetStore(Action<ResponseError> onComplete)
		{
			LoadProducts();
			if (onComplete != null)
			{
				onComplete(null);
			}
		}

		public List<Product> Products
		{
			get
			{
				// A missing resource leaves the list as it was, so a list that stays empty
				// triggers a fresh Resources.Load on every read.
				if (ProductList == null || this.ProductList.Count <= 0)
				{
					LoadProducts();
				}
				return ProductList;
			}
		}

		public PrismShop PrismShop
		{
			get
			{
				return _prismShop;
			}
		}

		private void Awake()
		{
			ServiceLocator.Register<IStoreProvider>(this);
			GetStore(null);
		}

		private void LoadProducts()
		{
			TextAsset textAsset = Resources.Load("products") as TextAsset;
			if (textAsset == null)
			{
				return;
			}
			// The list is replaced wholesale, so Inspector-entered ProductList entries are
			// overwritten once the asset exists.
			StoreResponse storeResponse = JsonConvert.DeserializeObject<StoreResponse>(textAsset.text);
			ProductList = storeResponse.Products;
		}

		public static void StoreProductResponse(StoreResponse storeResponse)
		{
		}
	}
}
