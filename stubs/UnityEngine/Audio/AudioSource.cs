// Stand-in for the Unity engine: a sound source. It plays nothing aloud; it keeps its own record
// of what was last played, so tests can see that a sound was played.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        private bool m_Playing;
        private float m_StartedAt;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        /// <summary>0 to 1, as in Unity.</summary>
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>From Play until Stop, or until the clip has run its length (pitch speeds it).</summary>
        public bool isPlaying
        {
            get
            {
                return m_Playing && m_Clip != null
                    && (m_Loop || Time.time - m_StartedAt < m_Clip.length / Math.Abs(m_Pitch));
            }
        }

        /// <summary>The stand-in's own: the clip last started by Play or PlayOneShot.</summary>
        public AudioClip lastPlayed { get; private set; }

        /// <summary>The stand-in's own: the volume it was last started at (volume × volumeScale).</summary>
        public float lastPlayedVolume { get; private set; }

        /// <summary>The stand-in's own: how many times Play or PlayOneShot started a clip.</summary>
        public int playCount { get; private set; }

        public void Play()
        {
            m_Playing = true;
            m_StartedAt = Time.time;
            if (m_Clip != null)
            {
                Record(m_Clip, m_Volume);
            }
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>Plays a clip over whatever the source plays, leaving clip and isPlaying alone.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Record(clip, m_Volume * volumeScale);
        }

        private void Record(AudioClip played, float atVolume)
        {
            lastPlayed = played;
            lastPlayedVolume = atVolume;
            playCount++;
        }
    }
}
