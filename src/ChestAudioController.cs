/*
 * Plays one of three assigned audio events, intro, idle or open, through the audio manager's UI
 * playback. Each method does nothing when its event is unassigned or no audio manager exists.
 */
using UnityEngine;

[System.Serializable]
public class ChestAudioController : MonoBehaviour {
    
    public AudioEvent introEvent;
    public AudioEvent idleEvent;
    public AudioEvent openEvent;
    
    public void PlayIntroAudio()
    {
        if (introEvent && AudioManager.Instance)
        {
            AudioManager.Instance.PlayUI(introEvent, false, null, false);
        }
    }
    public void PlayIdleAudio()
    {
        if (idleEvent && AudioManager.Instance)
        {
            AudioManager.Instance.PlayUI(idleEvent, false, null, false);
        }
    }
    public void PlayOpenAudio()
    {
        if (openEvent && AudioManager.Instance)
        {
            AudioManager.Instance.PlayUI(openEvent, false, null, false);
        }   
    }
    
}
