// Stand-in for the Unity engine: the separation (or overlap) of two 2D colliders.
namespace UnityEngine
{
    public struct ColliderDistance2D
    {
        /// <summary>Negative when the colliders overlap.</summary>
        public float distance { get; set; }

        /// <summary>Points from pointB to pointA; normal * distance moves the colliders apart.</summary>
        public Vector2 normal { get; set; }

        public bool isOverlapped
        {
            get { return distance < 0f; }
        }
    }
}
