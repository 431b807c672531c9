/*
 * Stores a Gradient in a ScriptableObject asset: GradientField saves a key-by-key copy of the
 * source into colorGradient and returns a second copy, so the caller never holds the stored
 * instance.
 */
using UnityEngine;
[System.Serializable]
public class GradientContainer : ScriptableObject
{
	public Gradient colorGradient;

	public Gradient GradientField(string label, Gradient source) {
		colorGradient = DeepCopy (source);

		return DeepCopy (colorGradient);
	}

	/// <summary>
	/// Only the color and alpha keys are carried over, rebuilt as new arrays and applied through
	/// SetKeys.
	/// </summary>
	public Gradient DeepCopy(Gradient source)
	{
		Gradient gradient = new Gradient();

		var colors = new GradientColorKey[source.colorKeys.Length];

		for( int i=0; i<source.colorKeys.Length; i++)
			colors[i] = new GradientColorKey(source.colorKeys[i].color, source.colorKeys[i].time);

		var alphas = new GradientAlphaKey[source.alphaKeys.Length];
		for( int i=0; i<source.alphaKeys.Length; i++)
		    alphas[i] = new GradientAlphaKey(source.alphaKeys[i].alpha, source.alphaKeys[i].time);

		gradient.SetKeys(colors, alphas);

		return gradient;
	}
}
