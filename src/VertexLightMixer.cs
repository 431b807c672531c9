/*
 * Blends a base vertex-light colour toward per-channel override colours and returns the result
 * centred on zero rather than as a colour. Callers set channels with SetOverrideChannel, may fade
 * all overrides out over real time with RampDown, and read the blend with Evaluate.
 */
using System.Linq;
using UnityEngine;

public class VertexLightMixer : Object
{
    public string name;
    // Pulls the result back toward the base colour: 0 applies the overrides as set, 1 ignores them.
    public float ResetMix = 0.0f;
    private int numChannels;
    private Color[] colorOverride;
    private float[] multiplyOverride;
    private float[] overrideMix;
    private bool isRampingDown;
    private float rampDownStart;
    private float rampDownTime;
    private Vector4 vector4Half = new Vector4(0.5f,0.5f,0.5f,0.5f);
    private Vector4 vector4Temp = new Vector4();
    private Vector4 vector4Temp2 = new Vector4();

    public VertexLightMixer(string _name, int _numChannels)
    {
        name = _name;
        numChannels = _numChannels;
        // The defaults are mid-grey, multiplier 1 and mix 0, so a fresh channel has no effect.
        colorOverride = Enumerable.Repeat(new Color(0.5f,0.5f,0.5f,1.0f), numChannels).ToArray();
        multiplyOverride = Enumerable.Repeat(1.0f, numChannels).ToArray();
        overrideMix = Enumerable.Repeat(0.0f, numChannels).ToArray();
    }

    /// <summary>
    /// The ramp uses real time, which is unaffected by Time.timeScale, so it keeps running while
    /// the game is paused or slowed.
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

    public Vector4 Evaluate(Color baseColor, float baseMultiply)
    {
        // perform LERP apply based on the overrideVector and mix and multiplier settings
        float rampValue = 1.0f;
        if (isRampingDown)
        {
            // The factor falls from 1 to 0 over rampDownTime, e.g. 0.25 after 1.5 s of a 2 s ramp,
            // and stays at 0 until ResetRamp.
            rampValue = Mathf.Clamp(1.0f - ((Time.realtimeSinceStartup - rampDownStart) / rampDownTime), 0.0f, 1.0f);
        }
        rampValue *= 1.0f - ResetMix;

        vector4Temp = new Vector4(baseColor.r, baseColor.g, baseColor.b, baseColor.a) - vector4Half;
        vector4Temp = vector4Temp * baseMultiply;

        // Channels apply in order, each lerping from the result so far, so later channels weigh
        // over earlier ones. Example: white with multiplier 1 gives 0.5 per rgb; a default-grey
        // channel at mix 0.5 gives 0.5 + (0 - 0.5) * 0.5 = 0.25.
        for (int channel = 0; channel < numChannels; channel++)
        {
            if (overrideMix[channel] != 0.0f)
            {
                vector4Temp2.Set(colorOverride[channel].r, colorOverride[channel].g, colorOverride[channel].b, colorOverride[channel].a);
                vector4Temp2 -= vector4Half;
                vector4Temp2 = vector4Temp2 * multiplyOverride[channel];

                vector4Temp = vector4Temp + ((vector4Temp2 - vector4Temp) * overrideMix[channel] * rampValue);

            }
        }

        return vector4Temp;
    }

    public void ClearOverrideMixes()
    {
        for (int channel = 0; channel < numChannels; channel++)
        {
            overrideMix[channel] = 0.0f;
        }
    }

    public void SetOverrideChannel(RenderGlobals.OverrideChannel channel, Color color, float multiplier, float mix)
    {
        int index = (int)channel;
        colorOverride[index] = color;
        multiplyOverride[index] = multiplier;
        overrideMix[index] = mix;
    }
}
