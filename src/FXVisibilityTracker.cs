using UnityEngine;

[ExecuteInEditMode]
public class FXVisibilityTracker : MonoBehaviour
{
	protected Renderer masterRenderer;
	/// <summary>
	/// This field hides Component.renderer in older Unity versions.
	/// </summary>
	protected Renderer renderer;
	protected Renderer[] childRenderers;
	protected bool isVisible = true;

	//Switches a render on or off; useful for fx's visibility to smooth updates, whren an effect
	//in the hierarchy may have disabled it.
	void Update()
	{
		if( masterRenderer != null )
		{
			if( renderer != null )
			{
				renderer.enabled = masterRenderer.enabled;
			}
			for( int i = 0; i < childRenderers.Length; ++i )
			{
				childRenderers[ i ].enabled = masterRenderer.enabled;
			}
		}
	}
}
