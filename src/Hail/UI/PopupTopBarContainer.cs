using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using System;
using UnityEngine;

namespace Hail.UI
{
	// Added this class so that popups will have their own instance of the TopBar (when they need it).
	// This allows them to lock out updates, or have them explicitly updated to guarantee that the retrieved data is up-to-date.
	public class PopupTopBarContainer : MonoBehaviour
	{
		private GlobalTopBarController _topBar;

		private bool _updatesLocked = false;

		private void Awake()
		{
			if (_topBar == null)
			{
				GlobalTopBarController topBarController = UIPrefabsManager.Load<GlobalTopBarController>("Hail/0.0_Global/GlobalTopBar", false);
				topBarController.Init(GoToStoreSection);
				topBarController.transform.SetParent(this.transform, false);
				// Lock state is applied before _topBar is assigned; the order must be kept so
				// overridden intro handlers fire.
				topBarController.LockStatUpdates(_updatesLocked); // NOTE: This has to be before setting the instance var so that it will fire overridden OnWindowIntro functions.
				_topBar = topBarController; 
			}
		}

		public void GoToStoreSection(StoreController.Section section)
		{
			// Closes the popup hosting this bar, then any remaining popups, before switching the
			// overlay HUD to the store.
			WindowController popup = GetComponentInParent<WindowController>();
			if (popup != null)
			{
				popup.Close();
			}

			// Since we don't have a reference to the  popup topbar last clicked,
			// we close all popups

			if (WindowsManager.GetWindowCountForLayer(UILayer.POPUP) > 0)
			{
				WindowsManager.CloseAllOnLayer(UILayer.POPUP);
			}

			// The overlay layer must hold a GlobalHudController, or the store switch throws.
			GlobalHudController hud = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY);
			hud.GoToStoreSection(section);
		}

		public void LockInput(bool lockInput)
		{
			if (_topBar != null)
			{
				_topBar.CanvasGroup.interactable = !lockInput;
			}
		}

		public void UpdateSoftCurrency(bool animated = false, int difference = 0, System.Action onComplete = null)
		{
			if (_topBar != null)
			{
				GlobalTopBarController.UpdateSoftCurrency(_topBar, animated, difference, onComplete);
			}
		}

		public void UpdateHardCurrency(bool animated = false, int difference = 0, System.Action onComplete = null)
		{
			if (_topBar != null)
			{
				GlobalTopBarController.UpdateHardCurrency(_topBar, animated, difference, onComplete);
			}
		}

		public void PlayFlyFX(Vector3 origin, GlobalTopBarController.FXStatType type, System.Action onComplete = null)
		{
			if (_topBar != null)
			{
				_topBar.InternalPlayFlyFx(origin, type, onComplete);
			}
        }

		public void LockUpdates(bool locked, bool update = true)
		{
			// Saved even with no bar yet, so Awake applies it on creation.
			_updatesLocked = locked;
			if (_topBar != null)
			{
				_topBar.LockStatUpdates(_updatesLocked);
				// Unlocking refreshes the values right away unless update is false.
				if(!locked && update)
				{
					_topBar.UpdateBarValues();
				}
			}
		}
	}
}
