/*
 * Holds two components. HSV only exposes inspector sliders. ParticleModifier turns a particle
 * system on or off based on the global particle detail level. On Awake, which also runs in the
 * editor, it checks the flag for the current level. When a particle system is disabled while
 * Setup.fromMenu is set, its rendering is stripped, and its components are destroyed if it has no
 * children. Otherwise it only toggles the renderer.
 */
using UnityEngine;

public class HSV : MonoBehaviour
{
	#region Inspector
	[Range( 0f, 255f )]
	public float hue;
	[Range( 0f, 255f )]
	public float sat;
	[Range( 0f, 255f )]
	public float value;

	[SerializeField]
	public bool updateShader;
	#endregion	

	void Start () {
	}

	void Update () {
	}
}

[System.Serializable]
[ExecuteInEditMode]
public class ParticleModifier : MonoBehaviour
{
	public bool high = true;
	public bool medium = true;
	public bool low = true;
	
	public bool pvp = true;
	
	void Awake()
	{
		Refresh ();
	}
	
	public void Refresh()
	{
		ParticleSystem particleSystem = GetComponent<ParticleSystem>();
		if ( particleSystem == null )
		{
			return;
		}
		
		bool enabled = true;
		
		// IGNORE leaves the object untouched, and any level not listed here keeps enabled true.
		switch ( RenderProfileManager.particleDetail )
		{
			case RenderProfileManager.ParticleDetail.PARTICLEDETAIL_IGNORE:
				return;
			case RenderProfileManager.ParticleDetail.PARTICLEDETAIL_HIGH:
				if (high)
				{
					enabled = true;
				}
				else
				{
					enabled = false;
				}
				break;
			case RenderProfileManager.ParticleDetail.PARTICLEDETAIL_MEDIUM:
				if (medium)
				{
					enabled = true;
				}
				else
				{
					enabled = false;
				}
				break;
			case RenderProfileManager.ParticleDetail.PARTICLEDETAIL_LOW:
				if (low)
				{
					enabled = true;
				}
				else
				{
					enabled = false;
				}
				break;
		}

		if ( !enabled && Setup.fromMenu )
		{
			ParticleSystemRenderer renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
			renderer.material = null;
			renderer.enabled = false;
			particleSystem.enableEmission = false;
			HueShiftProcessor hue = particleSystem.GetComponent<HueShiftProcessor> ();
			if ( hue != null )
			{
				hue.enabled = false;
			}
			MaterialOverrideMixer materialOverride = particleSystem.GetComponent<MaterialOverrideMixer> ();
			if ( materialOverride != null )
			{
				materialOverride.enabled = false;
			}
			// The components are destroyed only on a leaf object. A particle system with children
			// keeps its components and is left just disabled.
			if ( particleSystem.transform.childCount == 0 )
			{
				Destroy(GetComponent<ParticleSystem>());
				if ( hue != null )
				{
					Destroy ( hue );
				}
				if ( materialOverride != null )
				{
					Destroy ( materialOverride );
				}
			}
		}
		
		// This path never destroys or changes materials, so calling Refresh again can turn
		// rendering back on.
		if ( !Setup.fromMenu )
		{
			ParticleSystemRenderer renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
			renderer.enabled = enabled;
		}
	}
}
