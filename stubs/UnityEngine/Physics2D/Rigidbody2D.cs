// Stand-in for the Unity engine: a 2D rigidbody. There is no physics step, so it only holds the
// position set on it; the transform is moved by whoever sets it.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private Vector2 m_Position;

        public Vector2 position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
    }
}
