/*
 * A window hosts two upsell panels and routes between them. Init records the state and completion
 * callback. UseOtherCurrency shows the currency panel with the soft-currency shortfall, and any
 * other state goes straight to the go-to-store panel. Close is redeclared to run the completion
 * callback before the base close, so finishing an upsell and jumping to the store both notify the
 * caller. The stat provider is looked up lazily on first use.
 */
using System;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone.Services;
using Hail.UI;
using UnityEngine;


namespace Hail.UI
{
	public class UpsellPopupController : WindowController
	{
		public enum UpsellState
		{
			UseOtherCurrency,
			BuyHardCurrency
		}

		public UpsellPopup GoToStorePopup;
		public UpsellCurrencyPopup UpsellPopup;

		private UpsellState _currentState;
		private Action _onCompleteCallback;
		private bool _inStore = false;
		private IUserStatProvider _userStatProvider;

		protected IUserStatProvider UserStatProvider
		{
			get
			{
				if (_userStatProvider == null)
				{
					_userStatProvider = ServiceLocator.Get<IUserStatProvider>();
				}
				return _userStatProvider;
			}
		}

		protected virtual void Start()
		{
			base.Start();
		}

		public void Init(UpsellState upsellState, bool inStore, int cost, Action onComplete = null)
		{
			_currentState = upsellState;
			_onCompleteCallback = onComplete;
			_inStore = inStore;

			switch (_currentState)
			{
				case UpsellState.UseOtherCurrency:
					UpsellPopup.gameObject.SetActive(true);
					// Example: with 40 soft currency and a cost of 100, the shortfall passed on is
					// 60.
					int amount = UnityEngine.Mathf.Abs((int)(UserStatProvider.UserStat.SoftCurrency - cost));
					Types type = Types.SoftCurrency;
					UpsellPopup.Init(this, upsellState, type, amount, onComplete);
					break;
				default:
					ShowGoToStore();
					break;
			}
		}

		public void ShowGoToStore()
		{
			_currentState = UpsellState.BuyHardCurrency;
			// Passes OnStoreButtonClick as the panel's callback, so its main button opens the
			// store.
			GoToStorePopup.Init(this, _currentState, Types.HardCurrency, 0, OnStoreButtonClick);
			GoToStorePopup.gameObject.SetActive(true);
		}

		public void OnStoreButtonClick()
		{
			WindowsManager.ShowLoading(LoadingViewType.UI);
			
			// Switches the overlay HUD to the hard-currency store section, closes this window
			// (which runs the completion callback), and then clears any popups left on the layer.
			WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).GoToStoreSection(StoreController.Section.HardCurrency);
			Close();
			WindowsManager.CloseAllOnLayer(UILayer.POPUP);
			WindowsManager.HideLoading(LoadingViewType.UI);
		}

		public void UpsellComplete()
		{
			Close();
		}

		/// <summary>
		/// Declared with new rather than override, so a call made through a WindowController
		/// reference runs the base Close and skips the callback.
		/// </summary>
		public new void Close()
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback.Invoke();
			}
			base.Close();
		}
	}
}
