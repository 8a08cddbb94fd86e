// Stand-in for the Unity engine: the space particles move in once emitted.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }
}
