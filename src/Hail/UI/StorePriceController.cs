/*
 * Shows a store product's price, plus an original price when the product is active and has one. It
 * colors the price texts by whether the product can be bought. The color is refreshed on
 * SetProduct and, while enabled, on each USER_STATS_UPDATED event.
 */
using UnityEngine;
using TMPro;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
	public class StorePriceController : UIMonoBehaviour
	{
		// Editor
		[SerializeField]
		GameObject _OriginalPriceGroup;

		[SerializeField]
		TextMeshProUGUI _OriginalPrice;

		[SerializeField]
		TextMeshProUGUI _CurrentPrice;

		[SerializeField]
		MaterialPresetAnimation[] _presetAnimators;
	
		/// <summary>
		/// Null until SetProduct, so an event arriving earlier is ignored by RefreshColor.
		/// </summary>
		StoreProduct _product;

		void OnEnable()
		{
			GameEventsManager.Instance.RegisterListener("USER_STATS_UPDATED",RefreshColor);
		}

		void OnDisable()
		{
			GameEventsManager.Instance.UnregisterListener("USER_STATS_UPDATED", RefreshColor);
		}

		public void SetProduct(StoreProduct productConfig)
		{
			_CurrentPrice.text = StoreUtilities.FormatPrice(productConfig);
			if (_OriginalPriceGroup != null)
			{
				if (productConfig.Active && !string.IsNullOrEmpty(productConfig.OriginalPrice))
				{
					if (_OriginalPrice != null)
					{
						_OriginalPrice.text = productConfig.OriginalPrice;
					}
					_OriginalPriceGroup.SetActive(true);
				}
				else
				{
					_OriginalPriceGroup.SetActive(false);
				}
			}

			_product = productConfig;

			RefreshColor();
		}		

		void RefreshColor()
		{
			if (_product == null)
			{
				return;
			}
			// Checked first, so a product the user cannot buy shows INVALID even when it is also
			// inactive, and its price text is kept.
			if (!StoreUtilities.UserCanBuy(_product))
			{
				SetTextMaterial(MaterialPresetAnimation.MaterialStyles.INVALID);
			}
			else if (!_product.Active)
			{
				SetTextMaterial(MaterialPresetAnimation.MaterialStyles.DISABLED);
				// Replaces the price text. Later refreshes leave the sold-out text until
				// SetProduct writes the price again.
				_CurrentPrice.text = LocalizationProvider.Localize("ID_STORE_SOLDOUT");
			}
			else
			{
				SetTextMaterial(MaterialPresetAnimation.MaterialStyles.IDLE);
			}
		}

		public void SetTextMaterial(MaterialPresetAnimation.MaterialStyles style)
		{
			for (int i = 0; i < _presetAnimators.Length; i++)
			{
				_presetAnimators[i].SetTextMaterial(style);
			}
		}
	}
}
