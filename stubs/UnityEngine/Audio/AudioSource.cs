// Stand-in for the Unity engine: a sound source. It plays nothing aloud; it keeps its own record
// of what was last played, so tests can see that a sound was played.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        /// <summary>The stand-in's own: the clip last started by PlayOneShot.</summary>
        public AudioClip lastPlayed { get; private set; }

        /// <summary>The stand-in's own: the volume it was last started at (volume × volumeScale).</summary>
        public float lastPlayedVolume { get; private set; }

        /// <summary>The stand-in's own: how many times PlayOneShot started a clip.</summary>
        public int playCount { get; private set; }

        /// <summary>Plays a clip over whatever the source plays.</summary>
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
