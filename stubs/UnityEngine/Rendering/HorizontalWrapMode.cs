// Stand-in for the Unity engine: whether a Text wraps or runs past its rectangle sideways.
namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
