using UnityEngine;

/// <summary>
/// One channel of the mix (UI, music, SFX, ...): the user's volume scalar times a duck multiplier
/// that moves to its target over time.
/// </summary>
[System.Serializable]
public class AudioCategory
{
    float m_VolumeScalar = 1f;
    AudioLerper m_Duck;

    /// <summary>
    /// The gain the category's emitters play at.
    /// </summary>
    public float GetVolume()
    {
        return m_VolumeScalar * (m_Duck == null ? 1f : m_Duck.GetValue());
    }

    public void SetVolumeScalar(float volume)
    {
        m_VolumeScalar = volume;
    }

    /// <summary>
    /// Moves the duck multiplier to volume over t seconds.
    /// </summary>
    public void SetDuckMultiplier(float volume, float t)
    {
        if (m_Duck == null)
        {
            m_Duck = new AudioLerper();
            m_Duck.Lerp(1f, 0f);
        }
        m_Duck.Lerp(volume, t);
    }

    /// <summary>
    /// Called once per frame by the audio manager.
    /// </summary>
    public void ProcessDuckList()
    {
        if (m_Duck != null)
        {
            m_Duck.Update(Time.unscaledDeltaTime);
        }
    }
}
