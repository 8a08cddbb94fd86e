// Stand-in for the Unity engine: a blank placeholder texture.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        /// <summary>The stand-in's own public constructor, for blank placeholders.</summary>
        public Texture2D()
        {
        }
    }
}
