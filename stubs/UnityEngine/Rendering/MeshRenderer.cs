// Stand-in for the Unity engine: draws the MeshFilter's mesh (the stand-in draws nothing).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
