// Stand-in for the Unity engine: a silent placeholder sound clip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>The stand-in's own public constructor, for Resources' placeholders.</summary>
        public AudioClip()
        {
        }

        /// <summary>In seconds: a silent placeholder lasts no time.</summary>
        public float length
        {
            get { return 0f; }
        }
    }
}
