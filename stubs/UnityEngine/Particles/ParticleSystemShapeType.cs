// Stand-in for the Unity engine: the shape particles are emitted from.
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4
    }
}
