/*
 * Keeps a single manager that owns the main UI canvas and tracks the windows opened on it. A
 * window is loaded from a prefab path, placed under the canvas and given a WindowController. It is
 * then recorded twice: in a list of controller/layer pairs kept in opening order, and in a
 * dictionary keyed by the path, which holds at most one instance per path. After each open or
 * close, RefreshDimmer works out from that list which window is top-most and how the dimmer is
 * shown. The manager also drives a lazily created fader and loading view for screen transitions,
 * an input blocker and the tutorial raycast switches. It also converts points between screen,
 * scene-camera and UI-camera space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DebugLib;
using BELNEZA.Telemetry;

namespace BELNEZA.Keystone.UI
{
	[Obsolete("Use Hail.UI.WindowsManager instead", false)]
	public class WindowsManager
	{
		/// <summary>
		/// Set by the parameterless constructor; Instance fills it only when it is still null.
		/// </summary>
		private static WindowsManager _instance;
		
		/// <summary>
		/// Pairs a window's controller with the layer it was opened on. In _windowControllers the
		/// last entry is always the most recently opened window.
		/// </summary>
		private struct Config
		{
			public WindowController Controller;
			public UILayer Layer;
			
			public Config(WindowController controller, UILayer layer)
			{
				Controller = controller;
				Layer = layer;
			}
		}
		
		private Canvas _mainCanvas;
		private Camera _uiCamera;
		
		/// <summary>
		/// -1 means "not computed yet"; GetCamUnit stores its first result here and returns that on
		/// every later call.
		/// </summary>
		private float _cameraUnit = -1;
		
		private List<Config> _windowControllers = new List<Config>();
		/// <summary>
		/// Keyed by prefab path, which is also written to the window's GameObject name, so close
		/// paths can remove entries through gameObject.name.
		/// </summary>
		private Dictionary<string, GameObject> _activeWindows = new Dictionary<string, GameObject>();
		
		private GameObject       _loadingView;
		/// <summary>
		/// Path the current _loadingView was loaded from; ShowLoadingView compares against it to
		/// decide whether to replace the view.
		/// </summary>
		private string           _loadingPrefab;
		private string           _loadingLocID;
		/// <summary>
		/// Created on first use by InitFader, which every fade entry point calls when this is null.
		/// </summary>
		private FaderController  _faderController;
		private DimmerController _dimmerController;
		private MainUIController _mainUIController;
		private CanvasGroup      _canvasGroup;
		/// <summary>
		/// Non-null exactly while ToggleInputBlock has input blocking on, since turning it off
		/// destroys the object and clears this.
		/// </summary>
		private GameObject       _inputBlocker;
		
		private ThrobberController _throbberController;

		/// <summary>
		/// Sets no canvas, camera or controller references; only the field initialisers run.
		/// </summary>
		public WindowsManager(int something)
		{
			
		}
		/// <summary>
		/// Reuses a scene object named MainUICanvas if one exists; otherwise it loads the UI/MainUI
		/// prefab, keeps it across scene loads and takes the canvas and camera from its children.
		/// Controllers are then read from the canvas, and a ThrobberController is added if it is
		/// missing. If the camera still isn't set, it falls back to a scene object named UICamera.
		/// </summary>
		public WindowsManager()
		{
			_instance = this;
			
			var camGO = GameObject.Find("MainUICanvas");
			if (camGO == null)
			{
				GameObject UIPrefab = LoadPrefab("UI/MainUI");
				GameObject.DontDestroyOnLoad(UIPrefab);
				
				_mainCanvas = UIPrefab.transform.Find("MainUICanvas").GetComponent<Canvas>();
				_uiCamera = UIPrefab.transform.Find("UICamera").GetComponent<Camera>();
			}
			else
			{
				_mainCanvas = camGO.GetComponent<Canvas>();
			}
			
			_mainUIController = _mainCanvas.GetComponent<MainUIController>();
			_canvasGroup = _mainCanvas.GetComponent<CanvasGroup>();
			_dimmerController = _mainCanvas.GetComponent<DimmerController>();
			_throbberController = _mainCanvas.GetComponent<ThrobberController>();
			if(_throbberController == null) {
				_throbberController = _mainCanvas.gameObject.AddComponent<ThrobberController>();
			}
			if(_uiCamera == null)
				_uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		}
		
		[Obsolete("Use Hail.UI.WindowsManager instead", false)]
		public static WindowsManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// Members that read the canvas, camera or controllers rely on the
					// parameterless constructor having run first, because this overload fills none
					// of them.
					_instance = new WindowsManager(0);
				}
				
				return _instance;
			}
		}
		
		public bool InTutorial { get; private set; }
		
		public int CanvasSortOrder
		{
			get {
				return _mainCanvas.sortingOrder;
			}
			set {
				_mainCanvas.sortingOrder = value;
			}
		}
		
		public Canvas MainCanvas
		{
			get
			{
				return _mainCanvas;
			}
		}
		
		public bool BlockingInput
		{
			get
			{
				// True while the throbber blocks input or while the input blocker object exists.
				return _throbberController.BlockingInput || _inputBlocker != null;
			}
		}
		
		public ThrobberController ThrobberControl {
			get { return _throbberController; }
		}
		
		public ScreenRatio GetScreenRatio()
		{
			ScreenRatio ratio;
			// Width over height of the canvas pixel rect, e.g. 1920x1080 gives 1.78, which is at
			// least 1.7 and so returns RATIO_16_9; 1024x768 gives 1.33 and takes the last branch.
			float wRatio = _mainCanvas.pixelRect.width / _mainCanvas.pixelRect.height;
			if (wRatio >= 1.7f)
			{
				ratio = ScreenRatio.RATIO_16_9;
			}
			else if (wRatio >= 1.5f)
			{
				ratio = ScreenRatio.RATIO_4_3;
			}
			else
			{
				ratio = ScreenRatio.RATIO_4_3;
			}
			
			return ratio;
		}
		
		[Obsolete("Use Hail.UI.WindowsManager.Open instead", false)]
		public GameObject OpenWindow(string prefab, UILayer layer = UILayer.POPUP)
		{
			return OpenWindowInternal(prefab, layer);
		}
		
		public void OpenWindowAsync(string prefab, Action<GameObject> callback, UILayer layer = UILayer.POPUP)
		{
			// Loading completes on this call stack (see LoadPrefabAsync), so the throbber is
			// hidden again and the caller's callback has run before this method returns.
			ShowThrobber();
			OpenWindowInternalAsync(prefab, (GameObject go) => {
				HideThrobber();
				callback(go);
			}, layer);
		}

		
		[Obsolete("Use Hail.UI.WindowsManager.AddToCanvas instead", false)]
		public void AddToCanvas(GameObject go, UILayer layer = UILayer.SCREEN)
		{
			_mainUIController.AddToLayer(go, layer);
		}
		
		/// <summary>
		/// Removes the controller from the list and refreshes the dimmer, which also prunes
		/// destroyed entries. It then drops the dictionary entry by the window's name and finally
		/// moves the newest remaining window to the end of its siblings.
		/// </summary>
		public void OnWindowClosed(WindowController controller)
		{
			RemoveWindow(controller);
			RefreshDimmer();
			
			if(controller != null && controller.gameObject != null && _activeWindows.ContainsKey(controller.gameObject.name))
			{
				_activeWindows.Remove(controller.gameObject.name);
			}
			
			if(_windowControllers.Count > 0)
				_windowControllers[_windowControllers.Count-1].Controller.transform.SetAsLastSibling();
		}
		
		[Obsolete("Use Hail.UI.WindowsManager.CloseAllOnLayer instead", false)]
		public void CloseAllWindows(UILayer layer = UILayer.POPUP)
		{
			// Walks from the end, so an entry removed from the list while a window closes does not
			// shift the indices still to be visited.
			for (int i = _windowControllers.Count-1; i >= 0; i--)
			{
				if (_windowControllers[i].Layer == layer)
				{
					_windowControllers[i].Controller.Close();
				}
			}
			
			// After the tracked windows are closed, any other children of that layer's transform
			// are destroyed too, such as objects added through AddToCanvas. LOADING is left
			// untouched, so the fader and loading view survive.
			switch (layer)
			{
				case UILayer.SCREEN:
					RemoveLayerObjects(_mainUIController.ScreenLayer);
					break;
				case UILayer.OVERLAY:
					RemoveLayerObjects(_mainUIController.OverlayLayer);
					break;
				case UILayer.POPUP:
					RemoveLayerObjects(_mainUIController.PopupLayer);
					break;
				case UILayer.LOADING:
					break;
				case UILayer.DIALOGUE:
					RemoveLayerObjects(_mainUIController.DialogueLayer);
					break;
				case UILayer.CRITICAL:
					RemoveLayerObjects(_mainUIController.CriticalLayer);
					break;
			}
		}
		
		public void SendSlowConnectionTelemetry()
		{
			AnalyticsEvent ae = new AnalyticsEvent();
			ae.eventType = "slow_connection";
			ae.e_object = GameModeManager.Instance.CurrentModeType.ToString();
			
			TelemetryManager.Instance.Send(ae);
		}
		
		
		/// <summary>
		/// The key argument is not used; the call goes straight to the Hail server loading view.
		/// </summary>
		public static void ShowThrobber(string key = "default_throbber", bool blockInput = true)
		{
			Hail.UI.WindowsManager.ShowLoading(Hail.UI.LoadingViewType.SERVER, blockInput);
		}
		
		public static void HideThrobber(string key = "default_throbber", bool blockInput = true)
		{
			Hail.UI.WindowsManager.HideLoading(Hail.UI.LoadingViewType.SERVER);
		}
		
		/// <summary>
		/// The first request to block loads the blocker prefab onto the DIALOGUE layer. Turning
		/// blocking off destroys the object instead of hiding it, so the next request loads it
		/// again.
		/// </summary>
		public void ToggleInputBlock(bool on)
		{
			if (on)
			{
				if (_inputBlocker == null)
				{
					_inputBlocker = LoadPrefab("UI/LoadingView/InputBlocker");
					AddToCanvas(_inputBlocker, UILayer.DIALOGUE);
				}
				else
				{
					_inputBlocker.SetActive(on);
				}
			}
			else
			{
				if (_inputBlocker != null)
				{
					GameObject.Destroy(_inputBlocker);
					_inputBlocker = null;
				}
			}
		}
		
		public void TriggerTutorial(bool on)
		{
			// While on, the main canvas stops receiving raycasts; turning the tutorial off
			// restores it.
			if(_canvasGroup != null)
			{
				_canvasGroup.blocksRaycasts = !on;
			}
			
			// Disable map canvas touch
			GameObject mapCanvas = GameObject.Find("/HubMap(Clone)/MapCanvas");
			// Tries the names in this order and changes only the first object found; objects
			// matching the later names are left alone.
			if (mapCanvas == null) mapCanvas = GameObject.Find("MapCanvas");
			if (mapCanvas == null) mapCanvas = GameObject.Find("Oz_Book_Canvas");
			if (mapCanvas == null) mapCanvas = GameObject.Find("TreeGroup(Clone)");
			if (mapCanvas != null)
			{
				GraphicRaycaster gr = mapCanvas.GetComponent<GraphicRaycaster>();
				if (gr != null)
				{
					gr.enabled = !on;
				}
			}
			
			InTutorial = on;
		}
		
		public Camera GetUICamera()
		{
			return _uiCamera;
		}
		
		public Vector3 ScreenToUIPoint(Vector3 position)
		{
			// Using the canvas plane distance as depth puts the converted point on the plane the
			// UI canvas is drawn at.
			Vector3 screenPos3 = new Vector3(position.x, position.y, _mainCanvas.planeDistance);
			Vector3 worldPos = _uiCamera.ScreenToWorldPoint(screenPos3);
			return worldPos;
		}
		
		public Vector3 SuperCamToUICam(Vector3 position)
		{
			// Without a scene camera the input is returned unchanged, still in scene-camera world
			// space.
			if (SuperCamManager.Instance == null || SuperCamManager.Instance.MainCamera == null)
			{
				return position;
			}
			
			// Projects the world point through the scene camera into screen space, then back out
			// through the UI camera at the canvas plane depth.
			var screenPos = SuperCamManager.Instance.MainCamera.Cam.WorldToScreenPoint(position);
			screenPos.z = _mainCanvas.planeDistance;
			
			Vector3 worldPos = _uiCamera.ScreenToWorldPoint(screenPos);
			
			return worldPos;
		}
		
		public float GetScaleFactor()
		{
			return _mainCanvas.scaleFactor;
		}
		
		public float GetPlaneDistance()
		{
			return _mainCanvas.planeDistance;
		}
		
		/// <summary>
		/// Gives the world-space length of one screen pixel for the UI camera by projecting two
		/// points one pixel apart. A perspective camera is measured at the canvas plane depth
		/// because its size per pixel changes with depth, while an orthographic one is measured at
		/// depth zero. The first result is cached in _cameraUnit.
		/// </summary>
		public float GetCamUnit()
		{
			if (_cameraUnit != -1) return _cameraUnit;
			
			if (!_uiCamera.orthographic)
			{
				Vector3 pos = _uiCamera.ScreenToWorldPoint(new Vector3(0, 0, _mainCanvas.planeDistance));
				Vector3 pos2 = _uiCamera.ScreenToWorldPoint(new Vector3(1, 0, _mainCanvas.planeDistance));
				_cameraUnit = Vector3.Distance(pos, pos2);
				return _cameraUnit;
			}
			
			Vector3 cpos = _uiCamera.ScreenToWorldPoint(Vector3.zero);
			Vector3 cpos1 = _uiCamera.ScreenToWorldPoint(Vector3.right);
			_cameraUnit = Vector3.Distance(cpos, cpos1);
			return _cameraUnit;
		}
		
		public bool Fading()
		{
			// Needs a prior fade call, because only InitFader sets _faderController.
			return _faderController.Fading;
		}
		
		public int ActiveWindows()
		{
			// Counts tracked windows on every layer; the layer overload asks MainUIController
			// instead.
			return _windowControllers.Count;
		}
		
		public int ActiveWindows(UILayer layer)
		{
			return _mainUIController.GetWindowCount(layer);
		}
		
		public bool IsWindowOpen(string windowName)
		{
			return _activeWindows.ContainsKey(windowName);
		}
		
		public void ForceToggleLayers(bool toggle, UILayer ignoreLayer = UILayer.NONE)
		{
			_mainUIController.ForceToggleLayers(toggle, ignoreLayer);
		}
		
		#region Internal Methods
		
		// Used for any UI Window
		private GameObject OpenWindowInternal(string prefab, UILayer layer)
		{
			// If prefab exists, return it because we cannot have more than 1 copy
			if (_activeWindows.ContainsKey(prefab) && _activeWindows[prefab] != null)
			{					
				return _activeWindows[prefab];
			}
			
			GameObject window = LoadPrefab(prefab);
			if (window == null) return null;
		
			// Naming the instance after its path lets close and cleanup code find the dictionary
			// entry through gameObject.name.
			window.name = prefab;
			window.transform.SetParent(_mainCanvas.transform, false);
			WindowController controller = window.GetComponent<WindowController>();
			if (controller == null)
			{
				controller = window.AddComponent<WindowController>();
			}
			
			// Hands this manager to the controller before the window is tracked.
			controller.Init(this);
			Config config = new Config(controller, layer);
			// Appending makes this the newest entry, which RefreshDimmer treats as the first
			// candidate for top-most. ShowOnTop then moves the window into its layer transform and
			// puts it last.
			_windowControllers.Add(config);

			RefreshDimmer();
			ShowOnTop(config);
			
			// The key can still be present with a destroyed window as its value, so the entry is
			// overwritten rather than added, which would throw on a duplicate key.
			if(_activeWindows.ContainsKey(prefab))
			{
				_activeWindows[prefab] = window;
			}
			else 
			{
				_activeWindows.Add(prefab, window);
			}
			
			if(layer == UILayer.POPUP && AudioManager.Instance)
			{
				AudioManager.Instance.PlayFromAudioBank("ui_panel_woosh");
			}
			
			return window;
		}
		
		private void OpenWindowInternalAsync(string prefab, Action<GameObject> callback, UILayer layer)
		{
			// Same flow as OpenWindowInternal, but the result goes to the callback, and a prefab
			// without a WindowController is not given one: the callback receives null instead.
			if (_activeWindows.ContainsKey(prefab) && _activeWindows[prefab] != null)
			{					
				callback(_activeWindows[prefab]);
				return;
			}
			
			LoadPrefabAsync(prefab, delegate(GameObject window) {
				// Since prefab loading is async, check again to see if this particular prefab is already active
				// If prefab exists, return it because we cannot have more than 1 copy
				if (_activeWindows.ContainsKey(prefab))
				{					
					// The copy just loaded is destroyed and the already tracked object is handed
					// to the callback.
					GameObject.Destroy(window);
					callback(_activeWindows[prefab]);
				}
				else
				{
				
					window.name = prefab;
					window.transform.SetParent(_mainCanvas.transform, false);
					WindowController controller = window.GetComponent<WindowController>();
					if (controller == null)
					{
						callback(null);
						return;
					}
					
					controller.Init(this);
					Config config = new Config(controller, layer);
					_windowControllers.Add(config);

					RefreshDimmer();
					ShowOnTop(config);
					
					if(_activeWindows.ContainsKey(prefab))
					{
						_activeWindows[prefab] = window;
					}
					else 
					{
						_activeWindows.Add(prefab, window);
					}
					
					if(layer == UILayer.POPUP && AudioManager.Instance)
					{
						AudioManager.Instance.PlayFromAudioBank("ui_panel_woosh");
					}
					
					callback(window);
				}
			});
		}
		
		private void RemoveWindow(WindowController controller)
		{
			// Removes only the first entry holding this controller.
			for (int i = 0; i < _windowControllers.Count; i++)
			{
				if (_windowControllers[i].Controller == controller)
				{
					_windowControllers.RemoveAt(i);
					break;
				}
			}
		}
		
		/// <summary>
		/// First the dimmer becomes the last sibling, and entries whose controllers are gone are
		/// pruned. The opacity is the highest DimmerOpacity among all tracked windows on any layer.
		/// Scanning from newest to oldest, the first POPUP is moved to the end of its siblings and
		/// marked top-most; a CRITICAL window found first is marked top-most and switches on the
		/// critical components. For example, popup A at 0.5 opened before screen B at 0: B is
		/// skipped, A becomes top-most and the dimmer shows at 0.5.
		/// </summary>
		private void RefreshDimmer()
		{
			_dimmerController.SetAsLastSibling();
			
			// Remove window controllers without controllers
			for (int i = _windowControllers.Count-1; i >= 0; i--)
			{
				// Destroyed Unity objects compare equal to null, so this also drops windows
				// destroyed without going through OnWindowClosed.
				if (_windowControllers[i].Controller == null)
				{
					_windowControllers.RemoveAt(i);
				}
			}
			
			// Get maximum opacity between all the active windows
			float opacity = 0;
			for (int i = 0; i < _windowControllers.Count; i++)
			{
				_windowControllers[i].Controller.TopMostWindow = false;
				if (_windowControllers[i].Controller.DimmerOpacity > opacity)
				{
					opacity = _windowControllers[i].Controller.DimmerOpacity;
				}
			}
			
			// Loop through all the active windows and move the dimmer depeneding on depth
			for (int i = _windowControllers.Count-1; i >= 0; i--)
			{
				if (_windowControllers[i].Layer == UILayer.POPUP)
				{
					_dimmerController.EnableDimmer(true);
					_dimmerController.SetDimmerOpacity(opacity);
					_windowControllers[i].Controller.transform.SetAsLastSibling();
					_windowControllers[i].Controller.TopMostWindow = true;
					return;
				}
				else if(_windowControllers[i].Layer == UILayer.CRITICAL)
				{
					_dimmerController.EnableDimmer(true);
					_dimmerController.SetDimmerOpacity(opacity);
					
					_mainUIController.ToggleCriticalComponents(true);
					_windowControllers[i].Controller.TopMostWindow = true;
					return;
				}
			}
			
			// No popup or critical windows , disable dimmer
			if(_windowControllers.Count > 0)
				_windowControllers[_windowControllers.Count-1].Controller.TopMostWindow = true;
			
			_dimmerController.EnableDimmer(false);
			_mainUIController.ToggleCriticalComponents(false);
		}
		
		private void ShowOnTop(Config config)
		{
			_mainUIController.AddToLayer(config.Controller.gameObject, config.Layer);
			config.Controller.transform.SetAsLastSibling();
			config.Controller.gameObject.SetActive(true);
			
			// During a fade, the fader and then the loading view are moved back above the new
			// window so the transition stays covering it.
			if (_faderController != null && _faderController.Fading)
			{
				_faderController.transform.SetAsLastSibling();
				if (_loadingView != null)
					_loadingView.transform.SetAsLastSibling();
			}
		}
		
		private void RemoveLayerObjects(Transform layer)
		{
			for (int i = layer.childCount-1; i >= 0; i--)
			{
				GameObject go = layer.GetChild(i).gameObject;
				// The dimmer object is kept even when it is a child of the layer being cleared.
				if (go != _dimmerController.DimmerObject)
				{
					GameObject.Destroy(go);
					// Destroy takes effect at the end of the frame, so the name is still readable
					// here for removing the dictionary entry.
					if(_activeWindows.ContainsKey(go.name))
					{
						_activeWindows.Remove(go.name);
					}
				}
			}
		}

		private void LoadPrefabAsync(string path, Action<GameObject> callback)
		{
			// Loads synchronously and invokes the callback at once, on the same call stack.
			GameObject go = LoadPrefab(path);
			if (callback != null) callback(go);
		}
		
		private GameObject LoadPrefab(string path)
		{
			return Hail.UI.UIPrefabsManager.Load(path, false, true, false, false);
		}
		
		#endregion
		
		
		#region Loading View
		
		public void FadeOutToLoadingView(Action onFadeOut = null, string prefab = null, bool showLoadingView = true)
		{
			if(_faderController == null)
			{
				InitFader();
			}
			
			// When a fade-out is running or already finished, the callback runs at once, with no
			// new fade and no change to the loading view.
			if(_faderController.FaderState == FaderController.State.FADING_OUT || _faderController.FaderState == FaderController.State.FADE_OUT_IDLE)
			{
				if(onFadeOut != null)
					onFadeOut();
				
				return;
			}
			
			if (showLoadingView)
			{
				ShowLoadingView(prefab);
			}
		
			// The loading view is shown before the fade starts, so it is in place under the fader
			// when the screen goes dark.
			FadeOut(true, delegate()
			{
				if(onFadeOut != null)
					onFadeOut();
			});
		}
		
		public void FadeInFromLoadingView(Action onFadeIn = null)
		{
			if(_faderController == null)
			{
				InitFader();
			}
			
			// A fade-in that is already running or finished, or a fade-out still in progress,
			// makes this return at once after invoking the callback, without queueing a fade-in.
			if(_faderController.FaderState == FaderController.State.FADING_IN || _faderController.FaderState == FaderController.State.FADE_IN_IDLE ||
				_faderController.FaderState == FaderController.State.FADING_OUT)
			{
				if(onFadeIn != null)
					onFadeIn();
				
				return;
			}
			
			FadeIn(delegate(bool success)
			{
				// The loading view is hidden only when the fader reports success; the callback
				// runs either way.
				if (success)
				{
					HideLoadingView();
				}
				
				if(onFadeIn != null)
					onFadeIn();	
			});
		}
		
		#endregion
		
		
		#region Loading View internals
		
		/// <summary>
		/// Handles three cases. If there is no view, the given prefab or the default one is loaded.
		/// If a different prefab is given explicitly, the current view is replaced. If null is
		/// passed while a non-default view is loaded, it is replaced with the default. For example,
		/// with a custom view "X" loaded, a null call destroys it and loads the default. In every
		/// case the view ends active and last among its siblings.
		/// </summary>
		public void ShowLoadingView(string prefab = null)
		{
			if (_loadingView == null)
			{
				if (prefab == null)
				{
					_loadingView = LoadPrefab("UI/LoadingView/LoadingView");
					_loadingPrefab = "UI/LoadingView/LoadingView";
				}
				else
				{
					_loadingView = LoadPrefab(prefab);
					_loadingPrefab = prefab;
				}
				AddToCanvas(_loadingView, UILayer.LOADING);
			}
			else if(prefab != null && prefab != _loadingPrefab)
			{
				GameObject.Destroy(_loadingView);
				_loadingView = LoadPrefab(prefab);
				_loadingPrefab = prefab;
				AddToCanvas(_loadingView, UILayer.LOADING);
			}
			else
			{
				if(prefab == null && _loadingPrefab != "UI/LoadingView/LoadingView")
				{
					GameObject.Destroy(_loadingView);
					_loadingView = LoadPrefab("UI/LoadingView/LoadingView");
					_loadingPrefab = "UI/LoadingView/LoadingView";
					AddToCanvas(_loadingView, UILayer.LOADING);
				}
			}
			
			_loadingView.SetActive(true);
			_loadingView.transform.SetAsLastSibling();
		}
		
		public void HideLoadingView()
		{
			if(_loadingView != null)
			{
				_loadingView.SetActive(false);
			}
		}
		
		private void FadeOut(bool hasThrobber = false, Action onFade = null)
		{
			if(_faderController == null)
			{
				InitFader();
			}
			
			_faderController.FadeOut(hasThrobber, onFade);
		}
		
		private void FadeIn(Action<bool> onFadeIn = null)
		{
			if(_faderController == null)
			{
				InitFader();
			}
			
			SetLoadingText(null);
			
			_faderController.FadeIn(onFadeIn);
		}
		
		private void InitFader()
		{
			// The fader sits on the LOADING layer, which CloseAllWindows never clears.
			GameObject fader = LoadPrefab("UI/LoadingView/FaderView");
			AddToCanvas(fader, UILayer.LOADING);
			_faderController = fader.GetComponent<FaderController>();
			_faderController.Init(false);
		}
		
		public void SetLoadingText(string locID)
		{
			if (_loadingView != null)
			{
			}
		}
		#endregion
	}
}
