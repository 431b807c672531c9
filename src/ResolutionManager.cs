/*
 * Caps the screen resolution to the width stored in the active render profile once that profile
 * exists and changes are allowed. Awake records the original screen size and aspect ratio and
 * ensures a RenderProfileManager is present. Setup waits for ActiveProfile and for
 * SafeToChangeResolution, which is forced true after ten seconds. Requested sizes are held in
 * fields and applied full screen on the next Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;

[RequireComponent (typeof(RenderProfileManager))]
public class ResolutionManager : MonoBehaviour
{
	private static ResolutionManager _instance = null;
	
	public static ResolutionManager Instance
	{
		get { return _instance; }
	}
	
	private bool safeToChangeResolution = false;
	public bool SafeToChangeResolution
	{
		get { return safeToChangeResolution; }
		set { safeToChangeResolution = value; }
	}
	
	[HideInInspector]
	public int 		originalScreenWidth;
	[HideInInspector]
	public int 		originalScreenHeight;
	[HideInInspector]
	public float 	originalAspectRatio;

	private bool 	changeResolution;
	[HideInInspector]
	public int 		desiredScreenWidth;
	[HideInInspector]
	public int 		desiredScreenHeight;
	
	private const float kAspectRatio_16x9 = 1.7777778f;
	private const float kAspectRatio_16x10 = 1.6f;
	private const float kAspectRatio_4x3 = 1.6f;
	private const float kMaxHorizontalLines = 1080f;

	private static bool setupComplete = false;
	private RenderProfileManager rpm;

	public void Awake()
	{
		_instance 				= this;
		// Unlike the flag in RenderProfileManager, this static is reset on every Awake, so each
		// new instance runs Setup again.
		setupComplete			= false;
		safeToChangeResolution	= false;
		
		originalScreenWidth 	= Screen.width;
		originalScreenHeight 	= Screen.height;
		originalAspectRatio 	= (float)Screen.width / (float)Screen.height;
		
		changeResolution = false;
		
		
		rpm = gameObject.GetComponent<RenderProfileManager>();
		if (rpm == null)
		{
			rpm = gameObject.AddComponent<RenderProfileManager>();
		}
		
		StartCoroutine( Setup() );
		// Guarantees that Setup stops waiting within ten seconds, even if nothing else sets the
		// flag.
		Invoke("ForceSafeToChangeResolution", 10);
	}
	
	void ForceSafeToChangeResolution()
	{
		safeToChangeResolution = true;
	}
	
	public IEnumerator Setup()
	{
        if (setupComplete == true)
        {
            yield break;
        }
        
        while (rpm.ActiveProfile == null)
        {
            yield return new WaitForEndOfFrame();
        }
        while (safeToChangeResolution == false)
        {
            yield return new WaitForEndOfFrame();
        }
		
        CapResolution(rpm.ActiveProfile.screen_width_int);
        
        setupComplete = true;
	}
	
	
	public void ChangeResolution(int w, int h)
	{
		desiredScreenWidth  = w;
		desiredScreenHeight	= h;
		changeResolution 	= true;
	}
	
	/// <summary>
	/// Applies at most one resolution change per frame, and the latest request before the frame is
	/// the one used.
	/// </summary>
	public void Update()
	{
		if (changeResolution)
		{
			changeResolution = false;
			Screen.SetResolution(desiredScreenWidth, desiredScreenHeight, true);
		}
	}
	
	/// <summary>
	/// Width 0 means no cap. The value is compared with the original height and, if smaller,
	/// becomes the new width at the original aspect ratio. For example, an original 1000×500 screen
	/// (aspect 2.0) with width 400 becomes 400×200.
	/// </summary>
	public void CapResolution(float width)
	{
		if (width == 0.0f)
		{
			return;
		}
	
		int widthRounded = Mathf.CeilToInt(width);
		if (widthRounded < originalScreenHeight)
		{
			int newHeight = Mathf.CeilToInt(width / originalAspectRatio);
			ChangeResolution(widthRounded, newHeight);
		}		
	}
	
	public void OriginalResolution()
	{
		ChangeResolution(originalScreenWidth, originalScreenHeight);
	}
}
