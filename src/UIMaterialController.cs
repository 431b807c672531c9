/*
 * Drives the material and color of a set of UI Images from inspector values. Start gathers the
 * Images on this object and its children. Any material left unassigned is built from a shader
 * found by name. Connectors below it can add or remove Images later. Update compares the values
 * against the previous frame and reapplies only when one changes or ForceUpdate was requested.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIMaterialController : MonoBehaviour {

	public float desaturation;
	float lastDesaturation = 0.0f;

	public float brightness = 0.0f;
	float lastBrightness = 0.0f;

	public Color tint = Color.white;
	Color lastTint = Color.white;

	/// <summary>
	/// Set by ForceUpdate and cleared after the next reapply in Update.
	/// </summary>
	bool forceUpdate;

	public Material desatMaterial;
	public Material regularMaterial;

	List<Image> _images = new List<Image>();

	// Use this for initialization
	void Start () {

		// first get the object itself
		Image image = GetComponent<Image>();
		
		if( image != null )
		{
			_images.Add(image);
		}
		
		Image[] comps = GetComponentsInChildren<Image>(true); // get self and all children
		
		for(int j = 0; j < comps.Length; j++)
		{
			if( SkipComponent(comps[j].gameObject) )
				continue;
			
			_images.Add(comps[j]);
		}

		// If Shader.Find returns null, the field stays null and that null is what UpdateMaterial
		// assigns.
		if( desatMaterial == null )
		{
			Shader shader = Shader.Find( "BELNEZA/UI/Desaturate" );
			
			if( shader != null )
			{
				desatMaterial = new Material( shader );
			}
		}

		if( regularMaterial == null )
		{
			Shader shader = Shader.Find( "BELNEZA/UI/Regular" );
			
			if( shader != null )
			{
				regularMaterial = new Material( shader );
			}
		}
	}
	
	// Update is called once per frame
	void Update () {	
		// Brightness changes trigger a reapply, but UpdateMaterial itself reads only desaturation
		// and tint.
		if( lastDesaturation != desaturation || lastBrightness != brightness || lastTint != tint || forceUpdate == true )
		{
			UpdateMaterial();
			forceUpdate = false;
		}

		lastTint = tint;
		lastBrightness = brightness;
		lastDesaturation = desaturation;
	}

	void UpdateMaterial()
	{
		Material toUse = null;

		// Any value above zero selects the desaturating material. For example, 0.01 uses
		// desatMaterial, while 0 or a negative value uses regularMaterial. The amount itself is
		// not written to the material here.
		if( desaturation <= 0.0f)
		{
			toUse = regularMaterial;
		}
		else
		{
			toUse = desatMaterial;
		}

		foreach( Image r in _images )
		{
			// Destroyed Images compare equal to null, so they are skipped without being removed
			// from the list.
			if( r == null ) continue;

			r.material = toUse;
			r.color = tint;
		}

	}

	public static bool SkipComponent( GameObject checkObject )
	{
		if( checkObject.GetComponent<TMPro.TextMeshProUGUI>() != null ||
		    checkObject.GetComponent<TMPro.InlineGraphic>() != null)
		{
			return true;
		}
		return false;
	}

    public void ForceUpdate()
    {
        forceUpdate = true;
    }

    /// <summary>
    /// Flags a reapply so the added Images receive the current material and tint on the next
    /// Update.
    /// </summary>
    public void RegisterCanvasRenderers( List<Image> r )
	{
		_images.AddRange(r);
        ForceUpdate();
	}
	

	public void UnRegisterCanvasRenderers( List<Image> r )
	{
		// RemoveAll drops every matching entry, including duplicates from repeated registration.
		_images.RemoveAll( image => r.Contains(image) );
	}
}
