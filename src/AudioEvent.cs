using UnityEngine;

/// <summary>
/// An authored sound: its clips (one is picked at random per play), its level in decibels, whether
/// it loops, the mix category it plays in and how many pooled copies may sound at once.
/// </summary>
public class AudioEvent : MonoBehaviour
{
    public AudioClip[] m_AudioClips = new AudioClip[1];
    public float m_VolumeDB = 0f;
    public bool m_Loop = false;
    // -1 lets the audio manager apply its own limit.
    public int m_PoolLimit = -1;
    public AudioCategory m_AudioCategory;
    // Set on helper events that hold streamed clips, which are freed with the event.
    public bool destroyClipsOnDelete = false;

    float m_Volume = 1f;

    /// <summary>
    /// The linear gain for m_VolumeDB.
    /// </summary>
    public float Volume
    {
        get { return m_Volume; }
    }

    void Awake()
    {
        RefreshAudioVolume();
    }

    /// <summary>
    /// Must be called after m_VolumeDB changes.
    /// </summary>
    public void RefreshAudioVolume()
    {
        m_Volume = Mathf.Pow(10f, m_VolumeDB / 20f);
    }

    public AudioClip PickClip()
    {
        if (m_AudioClips == null || m_AudioClips.Length == 0)
        {
            return null;
        }
        return m_AudioClips[Random.Range(0, m_AudioClips.Length)];
    }

    void OnDestroy()
    {
        if (destroyClipsOnDelete && m_AudioClips != null)
        {
            for (int i = 0; i < m_AudioClips.Length; i++)
            {
                if (m_AudioClips[i] != null)
                {
                    Destroy(m_AudioClips[i]);
                }
            }
        }
    }
}
