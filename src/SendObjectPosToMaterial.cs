using UnityEngine;

/// <summary>
/// Runs in edit mode as well, so the material gets the position while the scene is being edited,
/// not only in play.
/// </summary>
[ExecuteInEditMode]
public class SendObjectPosToMaterial : MonoBehaviour {

	// Use this for initialization
	private void Start () {	
	}

	// Update is called once per frame
	private void Update () {	
        if (targetMaterial != null)
        {
            // Sets the value on this one material, not as a shader global, so only shaders using
            // targetMaterial see it.
            targetMaterial.SetVector(materialGlobalName, gameObject.transform.position);
        }
	}

    public Material targetMaterial;
    public string materialGlobalName = "_ObjectPos";
}
