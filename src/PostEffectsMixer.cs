/*
 * Blends a base float toward per-channel override values, and can fade every override out over
 * real time.
 */
using UnityEngine;
using System.Linq;

public class PostEffectsMixer : Object
{
	public string name;
	int numChannels;

	float[] overrideValue;
	float[] overrideMix;

	bool isRampingDown;
	float rampDownStart;
	float rampDownTime;

	/// <summary>
	/// Both arrays start at zero, so a fresh mixer returns its base value unchanged.
	/// </summary>
	public PostEffectsMixer(string _name, int _numChannels)
	{
		name = _name;
		numChannels = _numChannels;
		overrideValue = Enumerable.Repeat (0.0f, numChannels).ToArray ();
		overrideMix = Enumerable.Repeat (0.0f, numChannels).ToArray ();
	}

	/// <summary>
	/// Uses unscaled real time, so the fade ignores Time.timeScale.
	/// </summary>
	public void RampDown(float seconds)
	{
		isRampingDown = true;
		rampDownStart = Time.realtimeSinceStartup;
		rampDownTime = seconds;
	}

	public void ResetRamp()
	{
		isRampingDown = false;
	}

	/// <summary>
	/// Channels apply in index order, so later ones win: base 1 with channel 0 at value 0 and mix
	/// 0.5 gives 0.5, or 0.75 halfway through a ramp.
	/// </summary>
	public float Evaluate(float baseValue)
	{
		float downRamp = 1.0f;
		if (isRampingDown)
		{
			downRamp = Mathf.Clamp(1.0f - (Time.realtimeSinceStartup - rampDownStart) / rampDownTime, 0.0f, 1.0f);
		}

		float result = baseValue;

		for (var i = 0; i < numChannels; i++) 
		{
			result = Mathf.Lerp(result, overrideValue[i], overrideMix[i] * downRamp);
		}

		return result;
	}

	public void ClearOverrideMixes()
	{
		for (var i = 0; i < numChannels; i++) 
		{
			overrideMix[i] = 0.0f;
		}
	}
	
	public void SetOverrideChannel(RenderGlobals.OverrideChannel channel, float oValue, float mix)
	{
		var index = (int)channel;
		overrideValue[index] = oValue;
		overrideMix[index] = mix;
	}
}
