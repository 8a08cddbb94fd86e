// Stand-in for the Unity engine: a Text's font style.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1
    }
}
