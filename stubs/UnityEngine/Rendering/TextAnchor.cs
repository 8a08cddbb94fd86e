// Stand-in for the Unity engine: where a Text sits in its rectangle.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4
    }
}
