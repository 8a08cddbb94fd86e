// Stand-in for the Unity engine: a 2D collider. The stand-in's colliders are axis-aligned boxes of
// size 1 at the transform's position, scaled by the transform.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        /// <summary>
        /// This collider is A, the other B. When they overlap, distance is minus the smaller
        /// penetration and normal points from A's centre to B's along that axis, so moving A by
        /// normal * distance (or B by its negative) separates them. When apart, distance is the
        /// gap and normal points from B to A, from the nearest point on B to the nearest on A.
        /// </summary>
        public ColliderDistance2D Distance(Collider2D collider)
        {
            Vector2 offset = (Vector2)collider.transform.position - (Vector2)transform.position;
            Vector2 reach = HalfSize() + collider.HalfSize();
            float overlapX = reach.x - Math.Abs(offset.x);
            float overlapY = reach.y - Math.Abs(offset.y);
            ColliderDistance2D result = new ColliderDistance2D();
            if (overlapX > 0f && overlapY > 0f)
            {
                if (overlapX <= overlapY)
                {
                    result.distance = -overlapX;
                    result.normal = new Vector2(offset.x < 0f ? -1f : 1f, 0f);
                }
                else
                {
                    result.distance = -overlapY;
                    result.normal = new Vector2(0f, offset.y < 0f ? -1f : 1f);
                }
                return result;
            }
            // The gap along each axis, from A towards B; none where they line up.
            Vector2 gap = new Vector2(
                Math.Max(0f, -overlapX) * Math.Sign(offset.x),
                Math.Max(0f, -overlapY) * Math.Sign(offset.y));
            result.distance = gap.magnitude;
            result.normal = result.distance > 0f ? gap.normalized * -1f : new Vector2(0f, 0f);
            return result;
        }

        private Vector2 HalfSize()
        {
            Vector3 scale = transform.lossyScale;
            return new Vector2(Math.Abs(scale.x) * 0.5f, Math.Abs(scale.y) * 0.5f);
        }
    }
}
