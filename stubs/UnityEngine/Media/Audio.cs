// Stand-in for Unity's engine (AudioSource, AudioClip, AudioListener): no sound is made. A source
// plays from Play until Stop, or until its clip's length has run out on the real-time clock when
// not looping (a blank placeholder clip has length 0, so it ends after the frame it started in).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool ignoreListenerVolume { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (clip == null) return m_Playing = false;
                if (loop) return true;
                float played = (StandIn.World.UnscaledTime - m_StartedAt) * System.Math.Abs(pitch);
                if (played <= clip.length) return true;
                return m_Playing = false;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartedAt = StandIn.World.UnscaledTime;
        }

        public void Stop() => m_Playing = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
