// Stand-in for the Unity engine: how a LineRenderer lays its texture along the line.
namespace UnityEngine
{
    public enum LineTextureMode
    {
        Stretch = 0
    }
}
