// Stand-in for the Unity engine: a blank placeholder sprite, a unit quad around its pivot showing
// the whole of a blank texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private readonly Texture2D m_Texture = new Texture2D();

        /// <summary>The stand-in's own public constructor, for Resources' blank placeholders.</summary>
        public Sprite()
        {
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        // Each read gives a fresh array, as in Unity. Corners in the order bottom-left, top-left,
        // top-right, bottom-right.
        public Vector2[] vertices
        {
            get
            {
                return new Vector2[]
                {
                    new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f),
                    new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f)
                };
            }
        }

        public Vector2[] uv
        {
            get
            {
                return new Vector2[]
                {
                    new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f)
                };
            }
        }

        // Clockwise seen from the front, Unity's front-face winding.
        public ushort[] triangles
        {
            get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; }
        }
    }
}
