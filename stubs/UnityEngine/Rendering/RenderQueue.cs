// Stand-in for the Unity engine: the render queue numbers materials sort by.
namespace UnityEngine.Rendering
{
    public enum RenderQueue
    {
        Geometry = 2000,
        Transparent = 3000
    }
}
