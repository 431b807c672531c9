using UnityEngine;
using Hail.UI;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;

namespace BELNEZA.Keystone.UI {
public class MainUIController : MonoBehaviour
{
	// UI Layers.
	public Transform BattleLayer;
	public Transform ScreenLayer;
	public Transform OverlayLayer;
	public Transform PopupLayer;
	public Transform DialogueLayer;
	public Transform LoadingLayer;
	public Transform CriticalLayer;	
	// Canvas and GraphicsRaycast for Critical layer. These will be toggled off from HailButton
	// when we launch the critical layer popup, and this avoids a level transition swapping over
	// a context change between no popup and then popup when a level loads.
	public Canvas   CriticalCanvas;
	public UnityEngine.UI.GraphicRaycaster CriticalRaycaster;
	
	private void Awake()
	{
	}
	
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape)) 
		{			
			if (IgnoreBackButton())
			{
				return;
			}

			GameEventsManager.Instance.BroadcastMessage( "BACK_BUTTON_PRESSED" );
		}
	}
	
	public void AddToLayer(GameObject window, UILayer layer)
	{
		switch (layer)
		{
		case UILayer.BATTLE:
			window.transform.SetParent(BattleLayer, false);
			break;
		case UILayer.SCREEN:
			window.transform.SetParent(ScreenLayer, false);
			break;
		case UILayer.OVERLAY:
			window.transform.SetParent(OverlayLayer, false);
			break;
		case UILayer.POPUP:
			window.transform.SetParent(PopupLayer, false);
			break;
		case UILayer.DIALOGUE:
			window.transform.SetParent(DialogueLayer, false);
			break;
		case UILayer.LOADING:
			window.transform.SetParent(LoadingLayer, false);
			break;
		case UILayer.CRITICAL:
			window.transform.SetParent(CriticalLayer, false);
			break;
		default:
			break;
		}
	}

	public int GetWindowCount(UILayer layer)
	{
		switch (layer)
		{
		case UILayer.BATTLE:
			return BattleLayer.childCount;
		case UILayer.SCREEN:
			return ScreenLayer.childCount;
		case UILayer.OVERLAY:
			return OverlayLayer.childCount;
		case UILayer.POPUP:
			// The popup layer holds one extra child, so one is subtracted; an empty layer gives
			// -1.
			return PopupLayer.childCount - 1;
		case UILayer.DIALOGUE:
			return DialogueLayer.childCount;
		case UILayer.LOADING:
			return LoadingLayer.childCount;
		case UILayer.CRITICAL:
			return CriticalLayer.childCount;
		default:
			break;
		}
		
		return 0;
	}

	/// <summary>
	/// ForceToggleLayers function.
	/// 
	/// This allows us to toggle off the UI Layers in a very high level landscape when either recording a battle or using arena controls.
	/// You pass in a toggle variable of true or false depending on whether you're opening or closing the controls respectively. You also pass in
	/// the layer you want to ignore to make sure you don't change the visibility on the level that the recording or arena controls are opened on.
	/// Finally, the opened arena controls must close themselves when they close or else they will need to call this function to reset.
	/// </summary>
	/// <param name="toggle">If set to <c>true</c> toggle.</param>
	/// <param name="ignoreLayer">Ignore layer.</param>
	public void ForceToggleLayers(bool toggle, UILayer ignoreLayer )
	{
		// Battle, loading and critical layers are never toggled here.
		if (ignoreLayer != UILayer.SCREEN) 
		{
			ScreenLayer.gameObject.SetActive( toggle );
		}
		
		if (ignoreLayer != UILayer.OVERLAY) {
			OverlayLayer.gameObject.SetActive( toggle );
		}
		
		if (ignoreLayer != UILayer.POPUP) 
		{
			PopupLayer.gameObject.SetActive( toggle );
		}
		
		if (ignoreLayer != UILayer.DIALOGUE) 
		{
			DialogueLayer.gameObject.SetActive( toggle );
		}
	}

	public void ToggleCriticalComponents( bool on )
	{
		CriticalCanvas.enabled = on;
		CriticalRaycaster.enabled = on;
	}

	private bool IgnoreBackButton()
	{
		// Without a WindowsManager instance the back key is never ignored.
		return WindowsManager.Instance != null && ( WindowsManager.Instance.BlockingInput || WindowsManager.Instance.Fading() );
	}
}
}
