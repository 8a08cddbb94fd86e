// Stand-in for the Unity engine: how particles are drawn.
namespace UnityEngine
{
    public enum ParticleSystemRenderMode
    {
        Billboard = 0
    }
}
