// Plug-in stand-in for the mobile movie player (MediaPlayerCtrl): a loaded movie reports ready on the next frame and finishes as soon as it plays.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY, READY, END, PLAYING, PAUSED
    }

    public delegate void VideoReady();
    public delegate void VideoEnd();

    public event VideoReady OnReady;
    public event VideoEnd OnEnd;

    MEDIAPLAYER_STATE m_state = MEDIAPLAYER_STATE.NOT_READY;
    bool m_readyPending;

    public void Load(string fileName)
    {
        m_state = MEDIAPLAYER_STATE.NOT_READY;
        m_readyPending = true;
    }

    void Update()
    {
        if (!m_readyPending) return;
        m_readyPending = false;
        m_state = MEDIAPLAYER_STATE.READY;
        VideoReady ready = OnReady;
        if (ready != null) ready();
    }

    /// <summary>The movie has no frames to show: it ends here and then.</summary>
    public void Play()
    {
        m_state = MEDIAPLAYER_STATE.END;
        VideoEnd end = OnEnd;
        if (end != null) end();
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return m_state;
    }

    public Texture2D GetVideoTexture()
    {
        return null;
    }
}
