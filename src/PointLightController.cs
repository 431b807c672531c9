/*
 * Drives a light's colour and intensity over time, in edit mode as well as play mode. Update does
 * nothing for lights in the NONE bucket. Evaluate advances intensity_timer in one of three loop
 * modes, samples intensityCurve for the intensity, and samples the gradient for the colour.
 * ResetTimers should run after the curve changes so the key span is current.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PointLightController : MonoBehaviour {

	public enum LightBucket : int 	{ NONE, CHARACTER, ENVIRONMENT };
	public enum LoopMode : int 		{ NONE, LOOP, PINGPONG };
	
	[SerializeField]
	public LightBucket 	lightBucket = LightBucket.NONE;
	[SerializeField]
	public LoopMode		loopMode 	= LoopMode.NONE;
	
    public Color currentColor = new Color(1f, 1f, 1f);

    public float intensityCurveTime = 0f;
    public float intensityCurveOffset = 0f;
	public Gradient gradient = new Gradient();
	public float currentIntensity = 1f;
	public float nominalIntensity = 1f;
	public float multiplier = 1f;
	
	public float intensity_timer = 0f;
	public bool enablePreview = false;
	public float preview_time = 0f;
	
    [SerializeField]
    public AnimationCurve intensityCurve = new AnimationCurve(new Keyframe(1f, 1f), new Keyframe(1f, 1f));
	public bool useIntensityCurve = true;
	public float intensity_direction = 1f;
		
	public float intensity_time = 1f;
	public bool  hasBeenSetup = false;
	
	public bool updateLight = true;
	
	/// <summary>
	/// Stores the curve's key span and first key time so Evaluate can map the timer onto it. With
	/// fewer than two keys the span is 0, so every sample lands on the offset.
	/// </summary>
	public void ResetTimers()
	{
		intensity_timer = 0f;
		intensity_direction = 1f;
		if (intensityCurve.length > 1)
		{
			intensityCurveTime = intensityCurve.keys[intensityCurve.length - 1].time - intensityCurve.keys[0].time;
			intensityCurveOffset = intensityCurve.keys[0].time;		
		}
		else
		{
			intensityCurveTime = 0f;
		}
	}
	
	/// <summary>
	/// In LOOP mode, intensity_time 2 and dt 5 give preview_time 2 - (5 % 2) = 1. PINGPONG leaves
	/// the previous preview_time, and the result is then signed by the current direction.
	/// </summary>
	public void Simulate(float dt)
	{	
		enablePreview = true;
	    switch (loopMode)
	    {
		    case LoopMode.LOOP: preview_time = intensity_time - (dt % intensity_time); break;
		    case LoopMode.PINGPONG: break;
		   	default: preview_time = dt; break;
		}
		
		preview_time *= intensity_direction;
	}
	
	
	public void Evaluate()
	{
		if (updateLight)
		{
			if (useIntensityCurve && intensityCurve.length > 0)
			{
				// Maps the timer's fraction of intensity_time onto the curve's key span. For
				// example, keys at 0.5 and 2.5 give span 2 and offset 0.5, so timer 0.25 of 1
				// samples at 1.0. The sample uses the timer before this frame's advance.
				float intensityCurveTimeSample = intensity_timer / intensity_time * intensityCurveTime + intensityCurveOffset;
				currentIntensity = nominalIntensity * intensityCurve.Evaluate(intensityCurveTimeSample);		
				intensity_timer += Time.deltaTime * intensity_direction;
				
				switch (loopMode)
				{
					case LoopMode.NONE: 
						if (intensity_timer >= intensity_time)	
							intensity_timer = intensity_time; 
							
						break;	
					case LoopMode.LOOP: 
						if (intensity_timer >= intensity_time)	
							intensity_timer = 0f; 
							
						break;
					case LoopMode.PINGPONG: 
						if (intensity_timer >= intensity_time)
						{
							intensity_timer = intensity_time;
							intensity_direction = -1f;
						}
						else if (intensity_timer <= 0f)
						{
							intensity_timer = 0f; 
							intensity_direction = 1f;
						}
							
						break;
				}
			}
			else if (intensity_timer >= intensity_time)
			{
				intensity_timer = 0f;		
				if (enablePreview)
					preview_time = intensity_timer;
			}
		}

		// Runs even when updateLight is false. It divides by intensity_time, as the curve sample
		// does, so intensity_time must be nonzero.
		currentColor = gradient.Evaluate(intensity_timer / intensity_time);
	}
	
	public void Update () 
	{
		if (lightBucket == LightBucket.NONE)
			return;

		Evaluate();
	}
	
}
