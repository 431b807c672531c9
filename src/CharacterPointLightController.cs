/*
 * Registers this point light with the shared render globals on wake and evaluates it. On destroy
 * it zeroes its color, intensity and multiplier before unregistering.
 */
using UnityEngine;

public class CharacterPointLightController : PointLightController
{

	private void Setup()
	{
		if (hasBeenSetup == false && RenderGlobals.Instance != null)
		{
			RenderGlobals.Instance.SetupPointLight(this);
		}
	}

	void Awake ()
	{
		hasBeenSetup = false;
		Setup();
		Evaluate();
	}

	void OnDestroy()
	{
		currentColor = Color.black;
		currentIntensity = 0f;
		multiplier = 0f;

		if (RenderGlobals.Instance != null)
		{
			RenderGlobals.Instance.RemovePointLight(this);
		}
	}

}
