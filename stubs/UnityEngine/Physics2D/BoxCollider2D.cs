// Stand-in for the Unity engine: a 2D box collider (the stand-in's colliders are all boxes of
// size 1, see Collider2D).
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
    }
}
