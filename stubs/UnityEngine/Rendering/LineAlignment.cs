// Stand-in for the Unity engine: which way a LineRenderer's ribbon faces.
namespace UnityEngine
{
    public enum LineAlignment
    {
        View = 0
    }
}
