/*
 * Collects the Image components on this object and its children and hands them to the nearest
 * UIMaterialController at or above it, which then applies its material and tint to them.
 * Registration happens once in Start. Enabling or disabling only asks the controller to reapply,
 * and OnDestroy unregisters the images.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIMaterialConnector : MonoBehaviour {

	UIMaterialController controller;

	List<Image> _images = new List<Image>();

	// Use this for initialization
	void Start () {

		// first get the object itself
		Image i = GetComponent<Image>();

		if( i != null )
		{
			_images.Add(i);
		}

		// The flag includes inactive children, and the result also contains this object's own
		// Image.
		Image[] comps = GetComponentsInChildren<Image>(true); // get self and all children

		for(int j = 0; j < comps.Length; j++)
		{
			// Text Mesh Pro objects are left alone so their own materials are not replaced.
			if( UIMaterialController.SkipComponent(comps[j].gameObject) )
				continue;

			_images.Add(comps[j]);
		}

		if( _images.Count == 0 )
		{
			Debug.LogWarning("_canvasRenderers.Count == 0");
		}

		controller = GetComponentInParent<UIMaterialController>();

		if( controller == null )
		{
			Debug.LogWarning("controller == null");
		}

		RegisterSelf();

	}

	void RegisterSelf()
	{
		// Looks up the controller again rather than relying on the value set in Start.
		controller = GetComponentInParent<UIMaterialController>();
		if( controller != null )
		{
			if( _images.Count  != 0 )
				controller.RegisterCanvasRenderers( _images );
		}
	}

	void UnRegisterSelf()
	{
		if( controller != null )
		{
			if( _images.Count  != 0 )
				controller.UnRegisterCanvasRenderers( _images );
		}
	}

	void OnEnable()
	{
		// Before Start runs, controller is still null, so the first enable does nothing.
		if( controller != null )
		{
            if (_images.Count != 0)
                controller.ForceUpdate();
		}
	}

	void OnDisable()
	{
		if( controller != null )
		{
            if (_images.Count != 0)
                controller.ForceUpdate();
		}
	}

	/// <summary>
	/// Removes these images from the controller so it stops writing to them after this object is
	/// gone.
	/// </summary>
	void OnDestroy()
	{
		UnRegisterSelf();
	}
}
