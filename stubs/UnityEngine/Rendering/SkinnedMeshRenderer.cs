// Stand-in for the Unity engine: draws a skinned (animated) model (the stand-in draws nothing).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
