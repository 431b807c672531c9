/*
 * Shows one chest-contents tooltip at a time, tracked in a static field. OpenChestInfoTooltip
 * first closes any open tooltip; asking again for the chest already shown just closes it.
 * Otherwise it loads the prefab, adds it to the canvas, places it at the target's screen point
 * kept inside the view, and fills it through Init. Any touch or click while the tooltip exists, or
 * OnClick, runs the close callback, which removes the tooltip and clears the static field.
 */
using System;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;

namespace Hail.UI
{
	public class ChestInfoTooltipController : UIMonoBehaviour
	{
		private Action _onClose;

		[SerializeField]
		private TextMeshProUGUI _GuaranteedCurrencyText;

		[SerializeField]
		private TextMeshProUGUI _GuaranteedCardsText;

		[SerializeField]
		private Transform _GuaranteedRaritiesContainer;

		[SerializeField]
		private GameObject _RaritiesGroup;

		private string _chestId;

		/// <summary>
		/// Static so a new open request can find and replace the tooltip already on screen.
		/// </summary>
		private static ChestInfoTooltipController CURRENT_TOOLTIP;

		public void Init(string chestId, ChestData chestData, Action onClose)
		{
			_chestId = chestId;
			_onClose = onClose;

			if (chestData != null)
			{
				if (_GuaranteedCurrencyText != null)
					_GuaranteedCurrencyText.text = chestData.SoftCurrency;

				if (_GuaranteedCardsText != null)
					_GuaranteedCardsText.text = chestData.TotalCards.ToString();

				if (_GuaranteedRaritiesContainer != null)
				{
					// Clears the rarity rows left from an earlier fill.
					for (int i = _GuaranteedRaritiesContainer.childCount - 1; i >= 0; i--)
						Destroy(_GuaranteedRaritiesContainer.transform.GetChild(i).gameObject);

					if (chestData.GuaranteedCountForRarity != null && chestData.GuaranteedCountForRarity.Length > 0)
					{
						for (int i = 0; i < chestData.GuaranteedCountForRarity.Length; i++)
						{
							// The array index is the rarity value, so rarities with no guaranteed
							// cards are skipped; e.g. counts {0, 2} add one row for rarity 1 with
							// amount 2.
							if (chestData.GuaranteedCountForRarity[i] <= 0)
								continue;

							var item = UIPrefabsManager.Load<CardRarityAmountController>("Hail/2.0_MainHub/CardRarityAmount");
							item.transform.SetParent(_GuaranteedRaritiesContainer.transform, false);
							item.Init((GameplayCommon.RarityTypes)i, chestData.GuaranteedCountForRarity[i]);
						}
					}
					if (_RaritiesGroup != null)
						_RaritiesGroup.SetActive(_GuaranteedRaritiesContainer.childCount > 0);
				}
			}
		}

		private void Update()
		{
			// Closes on any touch or left click anywhere on screen, not only on the tooltip.
			if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
			{
				Close();
			}
		}

		private void Close()
		{
			if(_onClose != null)
			{
				_onClose();
			}
		}

		public void OnClick()
		{
			Close();
		}

		public static void OpenChestInfoTooltip(string chestId, ChestData data, Vector3 targetPosition, UILayer layer = UILayer.OVERLAY)
		{
			if(CURRENT_TOOLTIP != null)
			{
				// Asking again for the chest already shown only closes it, so the call acts as a
				// toggle.
				if (chestId.Equals(CURRENT_TOOLTIP._chestId))
				{
					CloseCurrentTooltip();
					return;
				}
				else
				{
					CloseCurrentTooltip();
				}
			}

			var previewController = UIPrefabsManager.Load<ChestInfoTooltipController>(
				"Hail/2.0_MainHub/ChestContentsTooltip");
			WindowsManager.AddToCanvas(previewController.gameObject, layer);
			previewController.transform.localPosition = ClampTargetPosition(
				WindowsManager.ScreenPointToUIRect(WindowsManager.WorldToUIScreen(targetPosition)),
				previewController.GetComponent<RectTransform>());
			CURRENT_TOOLTIP = previewController;
			previewController.Init(chestId, data, () =>
			{
				CloseCurrentTooltip();
			});
		}

		public static void CloseCurrentTooltip()
		{
			if (CURRENT_TOOLTIP != null)
			{
				WindowsManager.RemoveFromCanvas(CURRENT_TOOLTIP.gameObject);
				CURRENT_TOOLTIP = null;
			}
		}

		private static Vector2 ClampTargetPosition(Vector2 targetPosition, RectTransform rectTransform)
		{
			float rectMaxXY = 0.5f;
			Vector2 ret = Vector2.zero;
			Vector2 rectSize = rectTransform.sizeDelta;
			Vector2 viewSize = WindowsManager.Instance.ViewSize;
			// The view's edges, with the origin at its centre: left, top, right, bottom.
			Vector4 parentCorners = new Vector4(-(viewSize.x * rectMaxXY), viewSize.y * rectMaxXY, viewSize.x * rectMaxXY, -(viewSize.y * rectMaxXY));
			// Pulls those edges in by half the tooltip's size so the whole rect stays inside, not
			// just its centre; e.g. a view 1000 wide and a tooltip 200 wide give an x range of
			// -400 to 400.
			Vector4 maxAndMin = new Vector4(parentCorners.x + rectSize.x * rectMaxXY, parentCorners.y - rectSize.y * rectMaxXY, parentCorners.z - rectSize.x * rectMaxXY, parentCorners.w + rectSize.y * rectMaxXY);
			ret = targetPosition;
			ret.x = Mathf.Clamp(ret.x, maxAndMin.x, maxAndMin.z);
			ret.y = Mathf.Clamp(ret.y, maxAndMin.w, maxAndMin.y);
			return ret;
		}
	}
}
