/*
 * Registers this light with RenderGlobals.Instance when one exists and evaluates it on Start; on
 * destroy it zeroes color, intensity and multiplier, then unregisters it.
 */
using UnityEngine;

public class EnvironmentPointLightController : PointLightController 
{
	void Setup()
	{
		if (!hasBeenSetup)
		{
			if (RenderGlobals.Instance != null)
				RenderGlobals.Instance.SetupPointLight(this);
		}
	}

	void Start()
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
			RenderGlobals.Instance.RemovePointLight(this);
	}
}
