/*
 * Plays its serialized audio event through its serialized audio emitter when PlayAnimAudio is
 * invoked, and does nothing unless the audio manager instance, the emitter and the event all
 * exist.
 */
using UnityEngine;

[System.Serializable]
public class AnimationEventController : MonoBehaviour {

    #region Variables

    [SerializeField]
    private AudioEvent audioEvent = null;
    [SerializeField]
    private AudioEmitter ae = null;

    public float time = 0.0f;
    public string defaultState = "DefaultIdle";

    public string overrideAudioId = string.Empty;

    #endregion

    #region Functions

    void Awake()
    {
        if (!Setup.fromMenu)
            return;
    }

    public void PlayAnimAudio()
    {
        if (AudioManager.Instance && ae && audioEvent)
        {
            ae.Play(audioEvent);
        }
    }

    #endregion
}
