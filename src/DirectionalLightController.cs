/*
 * Pushes one directional light's direction and colours into global shader properties. The property
 * names must first be supplied through SetShaderPropertyNames, and until then updates do nothing.
 * A turned-off light writes a large negative colour instead. Colour, intensity and transform pose
 * can be copied to another controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DirectionalLightController : MonoBehaviour
{
	public Color diffuseColor = new Color( 1f, 1f, 1f );
	public Color specularColor = new Color( 1f, 1f, 1f );
	public string label = "";
	public string shaderProperty_direction = "";
	public string shaderProperty_diffuseColor = "";
	public string shaderProperty_specularColor = "";
	public float diffuseIntensity = 1f;
	[System.NonSerialized]
	public bool isTurnedOff = false;

	private bool initialized = false;

	void OnDestroy()
	{
		diffuseColor = Color.black;
		specularColor = Color.black;
	}

	Vector3 direction = new Vector3();
	Vector4 colorVector = new Vector4();

	public void SetShaderPropertyNames( string directionName, string diffuseColorName, string specularColorName ) {
		shaderProperty_direction = directionName;
		shaderProperty_diffuseColor = diffuseColorName;
		shaderProperty_specularColor = specularColorName;
		initialized = true;
	}

	public void UpdateDirectionalLight() {
		if( initialized ) {
			if( isTurnedOff ) {
				// All four channels of both colour properties get -100, while the direction
				// property keeps whatever was last written.
				colorVector = Vector4.one * -100f;
				Shader.SetGlobalColor( shaderProperty_diffuseColor, colorVector );
				Shader.SetGlobalColor( shaderProperty_specularColor, colorVector );
			} else {
				// This uses local rotation, so the direction equals the world direction only when
				// no parent adds rotation. It points opposite the object's forward axis.
				direction = gameObject.transform.localRotation * -Vector3.forward;
				// Intensity scales alpha too, so an intensity of 2 on white gives (2, 2, 2, 2).
				colorVector.x = diffuseColor.r * diffuseIntensity;
				colorVector.y = diffuseColor.g * diffuseIntensity;
				colorVector.z = diffuseColor.b * diffuseIntensity;
				colorVector.w = diffuseColor.a * diffuseIntensity;

				Shader.SetGlobalVector( shaderProperty_direction, direction );
				Shader.SetGlobalColor( shaderProperty_diffuseColor, colorVector );
				Shader.SetGlobalColor( shaderProperty_specularColor, specularColor );
			}
		}
	}

	public void CopyLightValuesTo( DirectionalLightController target ) {

		target.diffuseColor			= diffuseColor;
		target.specularColor		= specularColor;
		target.diffuseIntensity		= diffuseIntensity;

		target.transform.position	= transform.position;
		target.transform.rotation	= transform.rotation;
	}
}
