/*
 * Opens short-lived text callouts on the dialogue layer and tracks the latest one as
 * CurrentCallout. Each overload that takes text goes through OpenCallout. OpenCallout loads the
 * prefab, adds it to the canvas and force-completes the previous current callout unless that one
 * allows multiples. The overload then sets the text, optional colour and position, and calls
 * PlayAndClose. If no callout is obtained, onComplete is still called at once so the caller's
 * chain continues.
 */
using System;
using UnityEngine;
using Hail;
using Hail.UI;
using BELNEZA.Events;

namespace Hail.UI
{
/// <summary>
/// Helper class that allows us to more easily manage different callout behaviours.
/// </summary>
public class GlobalCalloutsController
{
	#region Constructors
	public GlobalCalloutsController ()
	{
	}
	#endregion	//Constructors

	#region variables

    public enum PresetPosition
    {
        TOP,
        MIDDLE,
        BOTTOM,
    }

    /// <summary>
    /// Shared by every overload; it holds the last callout opened or shown and decides whether the
    /// previous one is ended early.
    /// </summary>
    public static BaseCalloutController CurrentCallout = null;
	#endregion	//variables

	#region methods	
	//plays a callout
	public static void ShowCallout(string calloutText, string prefabPath = Constants.GlobalPath + "HudTextCallout", Action onComplete = null)
	{
		BaseCalloutController callout = OpenCallout(prefabPath);
		if(callout != null)
		{
            callout.Text = calloutText;
			callout.PlayAndClose(onComplete);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}
	
	//spawns a callout at a given ui position
	public static void ShowCallout(string calloutText, Vector2 spawnPosition, string prefabPath = Constants.GlobalPath + "HudTextCallout", Action onComplete = null)
	{
		BaseCalloutController callout = OpenCallout(prefabPath);
		if(callout != null)
		{
			callout.Text = calloutText;
			// Clamped so the callout's rect, taken as centred on its anchored position, stays
			// inside the view; see ClampCalloutTargetPosition.
			callout.RectTransform.anchoredPosition = ClampCalloutTargetPosition(spawnPosition, callout.RectTransform);
			callout.PlayAndClose(onComplete);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}
	
	//instantiate a callout in a given world space position
	public static void ShowCallout(string calloutText, Vector3 worldPos, string prefabPath = Constants.GlobalPath + "HudTextCallout", Action onComplete = null)
	{
		BaseCalloutController callout = OpenCallout(prefabPath);
		if(callout != null)
		{
			callout.Text = calloutText;
			// A world position is applied without clamping, so the callout can end up partly off
			// screen.
			callout.transform.position = worldPos;
			callout.PlayAndClose(onComplete);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}

	public static void ShowCallout(string calloutText, Color color, string prefabPath = Constants.GlobalPath + "HudTextCallout", Action onComplete = null)
	{
		BaseCalloutController callout = OpenCallout(prefabPath);
		if(callout != null)
		{
			callout.Text = calloutText;
            callout.TextColor = color;
			callout.PlayAndClose(onComplete);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}

    public static void ShowCallout(string calloutText, Color color, Vector3 worldPos, string prefabPath = Constants.GlobalPath + "HudTextCallout", Action onComplete = null)
    {
        BaseCalloutController callout = OpenCallout(prefabPath);
        if (callout != null)
        {
            callout.Text = calloutText;
            callout.TextColor = color;
            callout.transform.position = worldPos;
            callout.PlayAndClose(onComplete);
        }
        else
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public static void ShowCallout(string calloutText, Color color, Vector2 spawnPosition, string prefabPath = Constants.GlobalPath + "HudTextCallout", Action onComplete = null)
	{
		BaseCalloutController callout = OpenCallout(prefabPath);
		if(callout != null)
		{
            callout.TextColor = color;
            callout.Text = calloutText;
			callout.RectTransform.anchoredPosition = ClampCalloutTargetPosition(spawnPosition, callout.RectTransform);
			callout.PlayAndClose(onComplete);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}

	/// <summary>
	/// The as cast yields null rather than throwing when the prefab's controller is another type,
	/// but the callout has still been added to the canvas and made current.
	/// </summary>
	public static T OpenCallout<T>(string prefabPath) where T : BaseCalloutController
	{
		return OpenCallout(prefabPath) as T;
	}

	/// <summary>
	/// Ends the current callout early only when it is a different one and neither it nor the new
	/// one allows multiples, unlike OpenCallout, which checks only the current one's flag. Showing
	/// the same callout again just calls PlayAndClose on it once more.
	/// </summary>
	public static void ShowCallout(BaseCalloutController callout, Action onComplete = null)
	{
		if(callout != null)
		{
			if(CurrentCallout != null && CurrentCallout != callout && !CurrentCallout._AllowMultiple && !callout._AllowMultiple)
			{
				CurrentCallout.ForceComplete();
			}
			CurrentCallout = callout;
			callout.PlayAndClose(onComplete);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}

	private static BaseCalloutController OpenCallout(string prefabPath)
	{
		GameObject callout = UIPrefabsManager.Load(prefabPath, false, true);
		if(callout != null)
		{
			WindowsManager.AddToCanvas(callout, UILayer.DIALOGUE);
			// A prefab without a BaseCalloutController yields null here, and the overloads then
			// treat it like a failed load and call onComplete straight away.
			BaseCalloutController controller = callout.GetComponent<BaseCalloutController>();
			// The old current callout is force-completed before it is replaced unless its own
			// _AllowMultiple is set; the new callout's flag is not checked here.
			if(CurrentCallout != null && !CurrentCallout._AllowMultiple)
			{
				CurrentCallout.ForceComplete();
			}
			CurrentCallout = controller;
			return controller;
		}
		return null;
	}
	
	//makes sure the callout spawns at a position that fits on the screen
	//NOTE: NEEDS TO BE USED WHEN SPAWNING A TEXT CALLOUT AS THIS WILL USE THE TEXT'S RECT
	private static Vector2 ClampCalloutTargetPosition(Vector2 targetPosition, RectTransform calloutTransform)
	{
		// E.g. a 1080x1920 view gives x in [-540, 540] and y in [-960, 960]. A 200x100 callout
		// narrows these by half its size to x in [-440, 440] and y in [-910, 910], so a target of
		// (500, -950) becomes (440, -910).
		float scaler = 0.5f;
		Vector2 returnTargetPos = Vector2.zero;
		Vector2 calloutRect = calloutTransform.sizeDelta;
		Vector2 viewRect = WindowsManager.Instance.ViewSize;
		// The view's edges are packed as (left, top, right, bottom) in coordinates centred on
		// zero.
		Vector4 windowClampBoundsDelta = new Vector4(-(viewRect.x * scaler), viewRect.y * scaler, viewRect.x * scaler, -(viewRect.y * scaler));
		Vector4 boundsClampDelta = new Vector4(windowClampBoundsDelta.x + calloutRect.x * scaler, windowClampBoundsDelta.y - calloutRect.y * scaler, windowClampBoundsDelta.z - calloutRect.x * scaler, windowClampBoundsDelta.w + calloutRect.y * scaler);
		
		returnTargetPos = targetPosition;
		returnTargetPos.x = Mathf.Clamp(returnTargetPos.x, boundsClampDelta.x, boundsClampDelta.z);
		returnTargetPos.y = Mathf.Clamp(returnTargetPos.y, boundsClampDelta.w, boundsClampDelta.y);
		
		return returnTargetPos;
	}

	/// <summary>
	/// TOP and BOTTOM sit a quarter of the view height above and below centre, and MIDDLE falls to
	/// the default of zero; e.g. a height of 1920 gives (0, 480) for TOP.
	/// </summary>
	public static Vector2 GetPresetPosition(PresetPosition pos)
    {
        switch(pos)
        {
            case PresetPosition.TOP:
                return new Vector2(0, WindowsManager.Instance.ViewSize.y * 0.25f);
            case PresetPosition.BOTTOM:
                return new Vector2(0, -(WindowsManager.Instance.ViewSize.y * 0.25f));
            default:
                return Vector2.zero;                
        }
    }
	#endregion	//methods

}
}
