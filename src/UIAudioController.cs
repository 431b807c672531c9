/*
 * Plays UI audio events through the audio manager: AutoPlayEvent at Start if it is assigned, and
 * audioEvent whenever Play is called.
 */
using UnityEngine;

[System.Serializable]
public class UIAudioController : MonoBehaviour
{
    public AudioEvent audioEvent;
    public AudioEvent AutoPlayEvent;

    void Start()
    {
        if (AutoPlayEvent != null)
        {
            AudioManager.Instance.PlayUI(AutoPlayEvent);
        }
    }

    public void Play()
    {
        // Skips silently when either the event or the audio manager is missing.
        if (audioEvent != null && AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayUI(audioEvent);
        }
    }
}
