/*
 * Controls the dialogue screen's lifetime through one lazily created instance. ShowDialogs loads
 * the DialogContainer prefab when needed and passes the entries to its DialogController, which
 * calls HideDialogs when the conversation ends. Showing saves the screen sleep timeout, canvas
 * sort order and main camera state, and closing restores them. Closing is asynchronous:
 * DestroyDialogs plays the controller's fade-out and tears down only in its callback. A
 * ShowDialogs call that arrives during that fade is stored in _onFade and run afterwards. With
 * manualClose, the screen stays up until ManualHideDialogs.
 */
using Hail.UI;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using WindowsManager = BELNEZA.Keystone.UI.WindowsManager;
using UILayer = BELNEZA.Keystone.UI.UILayer;
using UnityEngine;

namespace Dialogs
{
    public class DialogManager
    {
        private static DialogManager _instance;

        public static DialogManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DialogManager();
                }
                return _instance;
            }
        }

        private GameObject _container;
        private DialogController _dialogController;
		private System.Action _onComplete;
		private bool _manualClose;
		private Camera _superCamera;
		private int _originalSortOrder;
		/// <summary>
		/// Restored in DestroyDialogs; captured only when no dialogue is open, so showing over an
		/// open one keeps the original value.
		/// </summary>
		private int _previousSleepSetting = SleepTimeout.NeverSleep;
		private bool _fading;
		/// <summary>
		/// A show request deferred while _fading is true; it runs at the end of the fade-out
		/// teardown.
		/// </summary>
		private System.Action _onFade;

		public void ShowDialogs(List<DialogueData> dialogs, System.Action onComplete = null, bool manualClose = false)
		{
			System.Action showDialog = () =>
			{
				_manualClose = manualClose;
				bool alreadyShown = _dialogController != null && _container != null;
				if (!alreadyShown)
				{
					_previousSleepSetting = Screen.sleepTimeout;
				}
				Screen.sleepTimeout = SleepTimeout.SystemSetting;

				WindowsManager.Instance.ForceToggleLayers(false, UILayer.DIALOGUE);
				if (!alreadyShown)
				{
					_originalSortOrder = WindowsManager.Instance.CanvasSortOrder;
				}
				WindowsManager.Instance.CanvasSortOrder = 0;

				if (_dialogController == null || _container == null)
				{
					Init();
				}
				_dialogController.Show(dialogs);
			};

			if (_fading)
			{
				//if we're currently fading in after a story cut scene, wait for that to finish before playing
				_onFade = showDialog;
			}
			else
			{
				_onFade = null;
				showDialog();
			}
			// Assigned even when the show is deferred, replacing any earlier callback.
			_onComplete = onComplete;
		}

		public void HideDialogs()
		{
			// With manualClose the screen stays open, but the completion callback still runs once
			// and is then cleared.
			if (!_manualClose)
			{
				DestroyDialogs();
			}

			if (_onComplete != null)
			{
				_onComplete();
				_onComplete = null;
			}
		}

		public void ManualHideDialogs()
		{
			DestroyDialogs();
		}

		private void Init()
		{
			_container = UIPrefabsManager.Load("UI/DialogContainer");
			WindowsManager.Instance.AddToCanvas(_container, UILayer.DIALOGUE);

			_dialogController = _container.GetComponent<DialogController>();

			// The main camera is turned off only when the container has a Background image; it is
			// kept so DestroyDialogs can turn it back on.
			if(_dialogController.Background != null && SuperCamManager.Instance != null && SuperCamManager.Instance.MainCamera != null)
			{
				_superCamera = SuperCamManager.Instance.MainCamera.Cam;
				if(_superCamera != null)
				{
					_superCamera.enabled = false;
				}
			}
		}

		private void DestroyDialogs()
		{
			Screen.sleepTimeout = _previousSleepSetting;
			// Unity's bool test on a component is false once it is destroyed; with no controller,
			// nothing is faded, torn down or replayed.
			if (_dialogController)
			{
				_fading = true;
				_dialogController.FadeOut(() =>
				{
					if (_container != null)
					{
						GameObject.Destroy(_container);
						_container = null;
					}
					WindowsManager.Instance.ForceToggleLayers(true, UILayer.NONE);
					WindowsManager.Instance.CanvasSortOrder = _originalSortOrder;

					if (_superCamera != null)
					{
						_superCamera.enabled = true;
						_superCamera = null;
					}

					_dialogController = null;
					_manualClose = false;
					_fading = false;

					// Called after the container is destroyed, so its assets are no longer
					// referenced by it.
					Resources.UnloadUnusedAssets();

					if (_onFade != null)
					{
						_onFade();
						_onFade = null;
					}
				});
			}
		}
	}
}
