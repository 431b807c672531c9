using UnityEngine;

/// <summary>
/// Small helpers for the audio code.
/// </summary>
public static class Utilities
{
    public static bool AreFloatsEqual(float a, float b)
    {
        return Mathf.Abs(a - b) < 0.0001f;
    }
}
