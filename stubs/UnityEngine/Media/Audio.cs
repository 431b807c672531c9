// Engine stand-in: audio (sources keep their settings; Play only marks them playing until Stop; nothing is heard).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        bool m_playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float panStereo { get; set; }
        public bool isPlaying { get { return m_playing; } }

        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }
}
