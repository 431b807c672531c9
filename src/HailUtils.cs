/*
 * Hides or shows an object tree by moving each renderer's object, inactive ones included, between
 * visible and non-rendering layers.
 */
using UnityEngine;

public static class HailUtils
{
	public static void ShowGameObject( GameObject g, bool show )
	{
		Renderer[] renderers = g.GetComponentsInChildren<Renderer>(true);
		if  (!show){
			for (int i = 0; i < renderers.Length; i++){
				if(renderers[i].gameObject.layer == LayerMask.NameToLayer("Character")){
					renderers[i].gameObject.layer = LayerMask.NameToLayer("DoNotRenderCharacter"); //not in character layer
				}else{
					renderers[i].gameObject.layer = LayerMask.NameToLayer("DoNotRender"); //not in character layer
				}

			}
		}else{
			for (int i = 0; i < renderers.Length; i++){
				if(renderers[i].gameObject.layer == LayerMask.NameToLayer("DoNotRenderCharacter")){
					renderers[i].gameObject.layer = LayerMask.NameToLayer("Character");
				}else{
					// Only the character pair round-trips; any other layer a renderer had before
					// hiding comes back as Default.
					renderers[i].gameObject.layer = LayerMask.NameToLayer("Default");
				}
			}
		}
	}
}
