using UnityEngine;

/// <summary>
/// Sits on the music and ambience players and plays one looping AudioEvent at a time. Driven by
/// messages (see Messenger): SetAudioJukeboxAudioEvent and StopCurrentJukeboxAudio.
/// </summary>
public class AudioJukebox : MonoBehaviour
{
    public AudioEvent m_CurrentAudioEvent;

    AudioEmitter m_Emitter;

    AudioEmitter Emitter
    {
        get
        {
            if (m_Emitter == null)
            {
                m_Emitter = GetComponent<AudioEmitter>();
                if (m_Emitter == null)
                {
                    m_Emitter = gameObject.AddComponent<AudioEmitter>();
                }
            }
            return m_Emitter;
        }
    }

    public void SetAudioJukeboxAudioEvent(AudioEvent ev)
    {
        StopCurrentJukeboxAudio();

        // A replaced helper event is deleted, with its streamed clips.
        if (m_CurrentAudioEvent != null && m_CurrentAudioEvent != ev)
        {
            Destroy(m_CurrentAudioEvent.gameObject);
        }

        m_CurrentAudioEvent = ev;
        if (ev != null)
        {
            ev.m_Loop = true;
            Emitter.Play(ev);
        }
    }

    /// <summary>
    /// Keeps m_CurrentAudioEvent, so the same track can be recognised and resumed.
    /// </summary>
    public void StopCurrentJukeboxAudio()
    {
        Emitter.Stop();
    }
}
