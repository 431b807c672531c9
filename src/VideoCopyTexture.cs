/*
 * Each frame, while the source player is paused or playing, it copies the player's video texture
 * onto this object's material.
 */
using UnityEngine;

public class VideoCopyTexture : MonoBehaviour 
{
	public MediaPlayerCtrl m_srcVideo;
	
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
		if (m_srcVideo != null)
		{
			if (m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED || m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
			{
				// The texture is assigned only when it exists and differs from the current one, so
				// it is not set again every frame.
				if (m_srcVideo.GetVideoTexture() != null && transform.GetComponent<MeshRenderer>().material.mainTexture != m_srcVideo.GetVideoTexture())
				{
					transform.GetComponent<MeshRenderer>().material.mainTexture = m_srcVideo.GetVideoTexture();
				}
			}
		}
	}
}
