// Stand-in for the Unity engine: the base of textures; the stand-in's hold no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture()
        {
        }
    }
}
