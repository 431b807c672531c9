using UnityEngine;

/// <summary>
/// Plays an AudioEvent on this object's AudioEmitter at random times, on average every frequency
/// seconds, once its timer is started.
/// </summary>
public class AudioRandomizer : MonoBehaviour
{
    AudioEvent m_AudioEvent;
    float m_Frequency;
    // Negative while the timer is stopped.
    float m_NextTime = -1f;

    public void Setup(GameObject audioEventObject, float frequency)
    {
        m_AudioEvent = audioEventObject.GetComponent<AudioEvent>();
        m_Frequency = frequency;
    }

    public void StartTimer()
    {
        m_NextTime = Time.time + Random.Range(0.5f, 1.5f) * m_Frequency;
    }

    void Update()
    {
        if (m_NextTime < 0f || Time.time < m_NextTime)
        {
            return;
        }

        AudioEmitter emitter = GetComponent<AudioEmitter>();
        if (emitter != null && m_AudioEvent != null)
        {
            emitter.Play(m_AudioEvent);
        }
        StartTimer();
    }
}
