using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using BELNEZA.Events;
using BELNEZA;
using Melreno.UI;

namespace Hail.UI {
	public class WindowsManager : MonoBehaviour
	{
		private static WindowsManager _instance;
		
		[SerializeField]
		private Camera   UICamera;
		[SerializeField]
		private Canvas   UICanvas;
		[SerializeField]
		private UILayersController LayersController;
		[SerializeField]
		private LoadingLayerController LoadingLayerController;
		[SerializeField]
		private FaderController FaderController;
		private Vector2 _viewSize = Vector2.zero;
		
		public static WindowsManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// Reuses an existing object named MainUI in the scene; otherwise it loads and
					// instantiates the prefab.
					var canvasobj = GameObject.Find("MainUI");
					if (canvasobj == null)
					{
						// A failed load leaves canvasobj null and the next line throws.
						canvasobj = UIPrefabsManager.Load("Hail/MainUI", false,true,false);
						canvasobj.name = "MainUI";
					}
					
					// Kept alive across scene loads, so the singleton lives for the whole session.
					GameObject.DontDestroyOnLoad(canvasobj);
					_instance = canvasobj.GetComponent<WindowsManager> ();
					
					RectTransform trans = _instance.UICanvas.GetComponent<RectTransform>();
					if (trans != null)
					{
						// The canvas size is captured once here; later resizes do not update
						// ViewSize.
						_instance._viewSize = trans.sizeDelta;
					}

					// Runs once, the first time the instance is created.
					MultiTouchEnabled = false;
					UpdateDragThreshold();
				}
				
				return _instance;
			}
		}

		//holds reference to the information we use to manage our windows
		private Dictionary<WindowController, UILayersController.Config> _controllersDict = new Dictionary<WindowController, UILayersController.Config>();
		
		public static GameObject Open(string prefab, UILayer layer = UILayer.POPUP, bool resourceLoad = false)
		{
			if (Instance == null)
			{
				return null;
			}
			
			return Instance.OpenInternal(prefab, layer, resourceLoad);
		}
		
		public static T Open<T>(string prefab, UILayer layer = UILayer.POPUP, bool resourceLoad = false) where T : WindowController
		{
			// A prefab without component T still stays open on its layer; only the return value is
			// null.
			var obj = Open(prefab, layer, resourceLoad);
			if (obj == null)
			{
				return null;
			}
			
			var window = obj.GetComponent<T>();
			if (window == null)
			{
				return null;
			}
			
			return window;
		}
		
		public static void AddToCanvas(GameObject addObject, UILayer layer = UILayer.SCREEN)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.LayersController.AddToLayer(addObject, layer);
		}
		
		public static void RemoveFromCanvas(GameObject removeObject)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.LayersController.RemoveFromLayers(removeObject);
		}
		
		public static T GetLayerComponent<T>(UILayer layer) where T : WindowController
		{
			if (Instance == null)
			{
				return null;
			}
			
			return Instance.LayersController.GetLayerComponent<T>(layer);
		}

		public static void ShowLoading(LoadingViewType type = LoadingViewType.GENERIC, bool blockInput = true)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.LoadingLayerController.ShowLoading(type, blockInput);
		}
		
		public static void HideLoading(LoadingViewType type = LoadingViewType.GENERIC)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.LoadingLayerController.HideLoading(type);
		}
		
		public static void FadeOut(Action onFadeOut = null)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.FaderController.FadeOut(onFadeOut);
		}
		
		public static void FadeIn(Action onFadeIn = null)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.FaderController.FadeIn(onFadeIn);
		}

		public static void CloseAllOnLayer(UILayer layer)
		{
			if (Instance == null)
			{
				return ;
			}
			
			Instance.LayersController.CloseAllOnLayer(layer);
		}
		
		public static Vector3 SuperCamToUICam(Vector3 position) 
		{ 	
			if (Instance == null || SuperCamManager.Instance == null || SuperCamManager.Instance.MainCamera == null)
			{
				return position;
			}
			
			Vector3 result = SuperCamManager.Instance.MainCamera.Cam.WorldToScreenPoint( position );		
			// Uses the canvas plane distance as depth, so the point lands on the canvas plane in
			// UI camera space.
			result.z = Instance.UICanvas.planeDistance;
			result = Instance.UICamera.ScreenToWorldPoint(result);
			return result;
		}
		
		/// <summary>
		/// Returns the super cam world space position relative to the UI's canvas scale. This output
		/// is used with Hail.UI.RibbonAnchor for UITweening around the super cam. Pass in a Z coordinate
		/// of 0 if you're looking for the world position and not the screen position.
		/// </summary>
		/// <returns>The UI screen to world point.</returns>
		/// <param name="position">Position.</param>
		public static Vector3 UIScreenToWorldPoint(Vector3 position)
		{
			if (Instance == null || Instance.UICamera == null)
			{
				return position;
			}
			
			Vector3 result = position;
			// A z of exactly 0 is replaced by the canvas plane distance; any other z is used as
			// the depth.
			if (position.z == 0)
			{
				result = new Vector3(position.x, position.y, Instance.UICanvas.planeDistance);
			}
			
			result = Instance.UICamera.ScreenToWorldPoint(result);
			return result;
		}
		
		//Hybrid application of both. If you want a world position, pass in a z of 0.
		// If you want screen, pass in an actual screen position.
		public static Vector3 WorldToUIScreen(Vector3 position)
		{
			if (Instance == null || Instance.UICamera == null)
			{
				return position;
			}
			
			Vector3 result = position;
			
			result = Instance.UICamera.WorldToScreenPoint(result);
			return result;
		}
		
		/// <summary>
		/// Same as UIScreenToWorld Position, it returns the relative position against the top left corner
		/// of the viewspace (so a position of 0,0 is the top left corner of the screen no matter the resolution).
		/// Use this instead of UIScreenToWorld if you're only looking for the position and not the screen environment.
		/// Useful for placing UI Objects values for x/y coordinates.
		/// </summary>
		/// <returns>The point to UI rect.</returns>
		/// <param name="position">Position.</param>
		public static Vector2 ScreenPointToUIRect(Vector3 position)
		{
			if (Instance == null || Instance.UICamera == null)
			{
				// The fallback returns the input's x and y unchanged.
				return position;
			}
			
			Vector2 result = Instance.UICamera.ScreenToViewportPoint(position);
			// Viewport 0..1 is mapped to a centered range, e.g. width 1000 with viewport x 0.25
			// gives 250 - 500 = -250, and 0.5 gives 0.
			result.x = (result.x * Instance.ViewSize.x) - (Instance.ViewSize.x * 0.5f);
			result.y = (result.y * Instance.ViewSize.y) - (Instance.ViewSize.y * 0.5f);
			return result;
		}
		
		public static Vector2 SuperCamToUIRect(Vector3 position)
		{
			if (Instance == null || SuperCamManager.Instance == null || SuperCamManager.Instance.MainCamera == null)
			{
				return position;
			}
			
			Vector3 screenPoint = SuperCamManager.Instance.MainCamera.Cam.WorldToScreenPoint( position );			
			
			return ScreenPointToUIRect( screenPoint );
		}

		public static int GetWindowCountForLayer(UILayer layer)
		{
			if (Instance != null && Instance.LayersController != null)
			{
				return Instance.LayersController.GetWindowCountForLayer(layer);
			}
			
			return 0;
		}			

		public static bool MultiTouchEnabled
		{
			get
			{
				return Input.multiTouchEnabled;
			}
			
			set
			{
				Input.multiTouchEnabled = value;
			}
		}
		
		public Vector2 ViewSize
		{
			get
			{
				return _viewSize;
			}
		}

		//quick fix for devices pressing eg back on nexus on each tap pixel is very small (DPI we normally convert to pixels from)
		private static void UpdateDragThreshold()
		{
			EventSystem eventSystem = EventSystem.current;
			int defaultThreshold = eventSystem.pixelDragThreshold;
			// Scales by DPI relative to 160 and never goes below the default, e.g. default 5 at
			// 480 dpi gives 15, and at 120 dpi it stays 5.
			int threshold = Mathf.Max(defaultThreshold, (int)(defaultThreshold * Screen.dpi / 160.0f));

			eventSystem.pixelDragThreshold = threshold;	
		}
		
		private void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape)) 
			{
				// Back presses are swallowed during a fade or while loading is shown.
				if (FaderController.CurrentState != FaderController.State.Idle || LoadingLayerController.Showing )
				{
					return;
				}

				GameEventsManager.Instance.BroadcastMessage( "BACK_BUTTON_PRESSED" );
			}
		}
		
		private GameObject OpenInternal(string prefab, UILayer layer, bool resourceLoad = false)
		{
			GameObject obj = UIPrefabsManager.Load(prefab, false, true, resourceLoad, false);
			if (obj == null)
			{
				return null;
			}
			
			// The instance is named after its prefab path, so a lookup by name finds it.
			obj.name = prefab;
			
			WindowController controller = obj.GetComponent<WindowController>();
			if (controller == null)
			{
				// Objects without a WindowController are destroyed and never reach a layer.
				GameObject.Destroy(obj);
				return null;
			}
			
			// Added to the layer before Init, so the dimmer refresh runs before the window learns
			// its layer.
			LayersController.AddToLayer(obj, layer);
			controller.Init(OnWindowClosed, layer);

			// The dictionary keeps a separate config from the one in the layer list; both point at
			// the same object.
			if (!_controllersDict.ContainsKey(controller))
			{			
				UILayersController.Config controllerConfig = new UILayersController.Config();
				controllerConfig.LayerObject = obj;
				controllerConfig.Layer = layer;
				
				_controllersDict.Add(controller, controllerConfig);
			}
			
			return obj;
		}
		
		//when a window controller is closed, close the window and remove it from our layers.
		private void OnWindowClosed(WindowController windowController)
		{
			// Windows not opened through OpenInternal are left in place when closed.
			if (_controllersDict.ContainsKey(windowController) == true)
			{
				UILayersController.Config windowConfig = _controllersDict[windowController];
				LayersController.RemoveFromLayers(windowConfig.LayerObject);
				_controllersDict.Remove(windowController);
			}
		}
	}
}
