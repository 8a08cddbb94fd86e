// Stand-in for the Unity engine: whether a Text is cut or runs past its rectangle downward.
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}
