// Stand-in for the Unity engine: a silent placeholder sound clip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>The stand-in's own public constructor, for Resources' placeholders.</summary>
        public AudioClip()
        {
        }
    }
}
