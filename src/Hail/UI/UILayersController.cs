/*
 * Parents UI objects under one of several layer transforms and records each addition, in order, in
 * _orderedConfigs. After every add or removal, RefreshDimmer looks for critical or popup entries.
 * It raises that layer's dimmer image and latest object to the top of their siblings and asks
 * UIPostEffectsController to blur behind them, or unblurs when there are none. Start caches each
 * layer's GameObject for those blur calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Hail.UI
{
	public class UILayersController : MonoBehaviour
	{
		//holds a reference to the parent transform for each ui layer
		public Transform BattleLayer;
		public Transform ScreenLayer;
		public Transform OverlayLayer;
		public Transform PopupLayer;
		public Image PopupDimmerImage;
		public Transform DialogueLayer;
		public Transform LoadingLayer;
		public Transform CriticalLayer;
		public Image CriticalDimmerImage;

		/// <summary>
		/// Kept in add order and may hold the same object more than once. RemoveFromLayers drops
		/// every entry for an object.
		/// </summary>
		private List<Config> _orderedConfigs = new List<Config>();
		/// <summary>
		/// Indexed by UILayer value and filled in Start.
		/// </summary>
		private GameObject[] layerGameObjects;

		public class Config
		{
			public GameObject LayerObject;
			public UILayer Layer;
		}

		private void Start () 
		{
			// Used by our post fx controller to determine which objects to apply effects to.
			layerGameObjects = new GameObject [ ( int )UILayer.NUM_UILayer ];
			for (int i = 0; i < ( int )UILayer.NUM_UILayer; i++)
			{
				layerGameObjects[ i ] = GetLayer( ( UILayer )i ).gameObject;
			} 
		}

		public void AddToLayer(GameObject addObject, UILayer layer)
		{
			Config config = new Config();
			config.LayerObject = addObject;
			config.Layer = layer;
			AddToLayer( config );
		}

		public void AddToLayer(Config config)
		{
			// A null config or object adds nothing and leaves the dimmer as it is.
			if (config == null || config.LayerObject == null)
			{
				return;
			}
			
			Transform addTransform = GetLayer( config.Layer );
			config.LayerObject.transform.SetParent( addTransform, false );
			_orderedConfigs.Add(config);
			RefreshDimmer();
		}

		public void RemoveFromLayers(GameObject removeObject)
		{
			// Walks backwards so RemoveAt does not skip entries. Destroy below runs even if the
			// object was never registered.
			for (int i = _orderedConfigs.Count-1; i >= 0; --i)
			{
				if (_orderedConfigs[i].LayerObject == removeObject)
				{
					_orderedConfigs.RemoveAt(i);
				}
			}
			
			Destroy(removeObject);
			RefreshDimmer();
		}

		/// <summary>
		/// Returns the first child in sibling order that has a T, or null if no child has one.
		/// </summary>
		public T GetLayerComponent<T>(UILayer layer) where T : WindowController
		{
			Transform layerTransform = GetLayer(layer);
			int count = layerTransform.childCount;
			for (int i = 0; i < count; ++i)
			{
				Transform child = layerTransform.GetChild(i);
				T component = child.GetComponent<T>();
				if (component != null)
				{
					return component;
				}
			}
			return null;
		}
		
		public void CloseAllOnLayer(UILayer layer)
		{
			Transform layerTransform = GetLayer(layer);
			int count = layerTransform.childCount;
			for (int i = count-1; i >= 0; --i)
			{
				Transform child = layerTransform.GetChild(i);

				WindowController window = child.GetComponent<WindowController>();
				if (window != null)
				{
					// Close may play an outro before the window's onClose removes it, so the
					// window can stay on the layer for a while.
					window.Close();
				}
				else if ( IsValidObject( child.gameObject ) )
				{
					RemoveFromLayers(child.gameObject);
				}
			}
		}

		/// <summary>
		/// Only children with a WindowController are counted, so dimmers and static objects are
		/// left out.
		/// </summary>
		public int GetWindowCountForLayer(UILayer layer)
		{
			Transform layerTransform = GetLayer(layer);
			int count = layerTransform.childCount;
			int result = 0;
			for (int i = count-1; i >= 0; --i)
			{
				Transform child = layerTransform.GetChild(i);
				//check if the transform has a controller to make sure we arent counting static objects...
				WindowController windowController = child.GetComponent<WindowController> ();
				if (windowController != null) 
				{
					result++;
				}
			}
			return result;
		}

		private void RefreshDimmer()
		{
			Config criticalConfig = null; 
			Config popupConfig = null;
			
			// Critical entries take precedence over popup entries whatever order they were added
			// in. Example: adding popup A, then critical B, then popup C still takes the critical
			// branch and raises B.
			for (int i = _orderedConfigs.Count-1; i >= 0; --i)
			{
				if (_orderedConfigs[i].Layer == UILayer.CRITICAL)
				{
					criticalConfig =  _orderedConfigs[i];
				}
				else if (_orderedConfigs[i].Layer == UILayer.POPUP)
				{
					popupConfig =  _orderedConfigs[i];
				}
			}
			
			if ( criticalConfig != null )
			{
				if ( UIPostEffectsController.Instance != null )
				{
					UIPostEffectsController.Instance.PrepareToBlur( layerGameObjects, ( int )UILayer.CRITICAL, CriticalDimmerImage, false );
					UIPostEffectsController.Instance.BlurBackground();
				}

				// The dimmer is raised first and the object after it, so the object ends up above
				// its dimmer at the end of the sibling list.
				CriticalDimmerImage.transform.SetAsLastSibling();
				SetFirstLayerObjectAsLastSibling( UILayer.CRITICAL );
			}
			else if ( popupConfig != null )
			{
				CriticalDimmerImage.gameObject.SetActive(false);

				if ( UIPostEffectsController.Instance != null )
				{
					UIPostEffectsController.Instance.PrepareToBlur( layerGameObjects, ( int )UILayer.POPUP, PopupDimmerImage, HailGame.Instance != null );
					UIPostEffectsController.Instance.BlurBackground();
				}

				PopupDimmerImage.transform.SetAsLastSibling();
				SetFirstLayerObjectAsLastSibling(UILayer.POPUP);
			}
			else
			{
				if ( UIPostEffectsController.Instance != null )
				{
					// With no critical or popup entries the background is unblurred. Neither
					// dimmer's active state is changed here.
					UIPostEffectsController.Instance.UnBlurBackground();
				}				
			}
		}

		private void SetFirstLayerObjectAsLastSibling(UILayer layer)
		{
			// Searches from the end, so it picks the most recently added object on that layer.
			for (int i = _orderedConfigs.Count-1; i >= 0; --i)
			{
				if (_orderedConfigs[i].Layer == layer)
				{
					_orderedConfigs[i].LayerObject.transform.SetAsLastSibling();
					break;
				}
			}
		}

		private bool IsValidObject(GameObject removeObject)
		{
			// The dimmer images sit among the layer children but must survive CloseAllOnLayer.
			return removeObject != PopupDimmerImage.gameObject && removeObject != CriticalDimmerImage.gameObject;
		}
		
		/// <summary>
		/// Any value not listed, NUM_UILayer included, gives null.
		/// </summary>
		private Transform GetLayer(UILayer layer)
		{
			switch (layer)
			{
			case UILayer.BATTLE:
				return BattleLayer;
			case UILayer.SCREEN:
				return ScreenLayer;
			case UILayer.OVERLAY:
				return OverlayLayer;
			case UILayer.POPUP:
				return PopupLayer;
			case UILayer.DIALOGUE:
				return DialogueLayer;
			case UILayer.LOADING:
				return LoadingLayer;
			case UILayer.CRITICAL:
				return CriticalLayer;
			default:
				break;
			}

			return null;
		}
	}
}
