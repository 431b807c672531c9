/*
 * Feeds a sibling StoreBaseCellController one product so the cell can be previewed. On Start, and
 * again on Refresh, it picks a product, wraps it in StoreProduct and passes it to the cell's Init.
 * The product is the provider product whose ID matches ProductId, unless UseMockProduct is set, in
 * which case it is the TestProduct filled in the Inspector.
 */
using System;
using System.Collections.Generic;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.Services;
using UnityEngine;

namespace Hail.UI
{
	public class StoreCellWidgetPreview : MonoBehaviour
	{
		public string ProductId = string.Empty;
		public StoreCellWidgetPreview.TestProduct Product;
		public bool UseMockProduct;
		private StoreBaseCellController _storeCell;

		private void Start()
		{
			_storeCell = base.GetComponent<StoreBaseCellController>();
			InitCell();
		}

		private void InitCell()
		{
			// Starts from the serialized mock, so if no provider product matches ProductId, the
			// mock is still what the cell shows.
			Product pr = Product;
			if (!UseMockProduct)
			{
				List<Product> products = ServiceLocator.Get<IStoreProvider>().Products;
				int num = 0;
				while (num < products.Count)
				{
					if (!products[num].ID.Equals(ProductId))
					{
						num++;
					}
					else
					{
						pr = products[num];
						break;
					}
				}
			}
			_storeCell.Init(new StoreProduct(pr));
		}

		public void Refresh()
		{
			InitCell();
		}

		[Serializable]
		public class TestProduct : Product
		{
		}
	}
}
