using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays AudioEvents on its object's audio sources, at the event's volume times its category's,
/// optionally panned by where panObject stands on screen.
/// </summary>
public class AudioEmitter : MonoBehaviour
{
    public enum PlayMode
    {
        // Each play restarts the one source.
        Single,
        // Each play starts on a new source, so earlier sounds play out.
        Breadcrumb,
    }

    public AudioEvent m_AudioEvent;
    public PlayMode m_PlayMode = PlayMode.Single;
    public bool usePooling = false;
    public bool usePan = false;
    public GameObject panObject;

    List<AudioSource> m_Sources = new List<AudioSource>();

    public void Play(AudioEvent ev)
    {
        m_AudioEvent = ev;
        Play();
    }

    public void Play()
    {
        if (m_AudioEvent == null)
        {
            return;
        }

        AudioSource source = null;
        if (m_PlayMode == PlayMode.Single && m_Sources.Count > 0)
        {
            source = m_Sources[0];
        }
        else
        {
            source = gameObject.AddComponent<AudioSource>();
            m_Sources.Add(source);
        }

        source.clip = m_AudioEvent.PickClip();
        source.loop = m_AudioEvent.m_Loop;
        source.volume = GetVolume();
        source.Play();
    }

    public void Stop()
    {
        for (int i = 0; i < m_Sources.Count; i++)
        {
            m_Sources[i].Stop();
        }
    }

    public bool GetIsPlaying()
    {
        for (int i = 0; i < m_Sources.Count; i++)
        {
            if (m_Sources[i].isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    float GetVolume()
    {
        if (m_AudioEvent == null)
        {
            return 0f;
        }
        float volume = m_AudioEvent.Volume;
        if (m_AudioEvent.m_AudioCategory != null)
        {
            volume *= m_AudioEvent.m_AudioCategory.GetVolume();
        }
        return volume;
    }

    void Update()
    {
        // Follows the category's volume and ducking while playing.
        float volume = GetVolume();
        float pan = 0f;
        if (usePan && panObject != null && Camera.main != null)
        {
            pan = Mathf.Clamp(Camera.main.WorldToViewportPoint(panObject.transform.position).x * 2f - 1f, -1f, 1f);
        }
        for (int i = 0; i < m_Sources.Count; i++)
        {
            m_Sources[i].volume = volume;
            m_Sources[i].panStereo = pan;
        }
    }
}
