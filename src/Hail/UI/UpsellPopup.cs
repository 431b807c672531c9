/*
 * Base panel for the upsell window. It holds the text and button references plus the state handed
 * over by the controller. Init stores the controller, state, currency and amount, then calls the
 * virtual SetUpPopup; in this base class that only fills in the go-to-store texts for
 * BuyHardCurrency. The main button hides the panel and then runs the stored completion callback.
 */
using System;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone.UI;
using TMPro;
using UI;
using UnityEngine;


namespace Hail.UI
{
	public class UpsellPopup : UIMonoBehaviour
	{
		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI DialogueText;
		public ButtonBaseController Button;
		protected UpsellPopupController.UpsellState _currentState;
		protected Action _onCompleteCallback;
		protected Types _currencyMissing;
		protected int _amountMissing;
		protected UpsellPopupController _controller;

		public virtual void Init(UpsellPopupController controller, UpsellPopupController.UpsellState currentState, Types currencyType, int amountMissing, Action onComplete = null)
		{
			_controller = controller;
			_currentState = currentState;
			_currencyMissing = currencyType;
			_amountMissing = amountMissing;
			// A null callback leaves any earlier one in place, so re-initialising without a
			// callback keeps the previous action.
			if (onComplete != null)
			{
				_onCompleteCallback = onComplete;
			}
			SetUpPopup();
		}

		protected virtual void SetUpPopup()
		{
			switch (_currentState)
			{
				case UpsellPopupController.UpsellState.BuyHardCurrency:
					InitGoToStore();
					break;
			}
		}

		private void InitGoToStore()
		{
			_currentState = UpsellPopupController.UpsellState.BuyHardCurrency;
			if (TitleText != null)
			{
				TitleText.text = LocalizationProvider.Localize("ID_4_3_UPSELL_GO_TO_STORE_TITLE");
			}
			if (DialogueText != null)
			{
				DialogueText.text = LocalizationProvider.Localize("ID_4_3_UPSELL_GO_TO_STORE_DESC");
			}
		}

		/// <summary>
		/// The panel is deactivated before the callback runs, so a callback that reopens it is not
		/// undone.
		/// </summary>
		public void OnMainButtonClick()
		{
			Exit();
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback.Invoke();
			}
		}

		public virtual void Exit()
		{
			gameObject.SetActive(false);
		}

	}
}
