// Stand-in for the Unity engine: a line through its positions; it holds them and its look.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        // A new LineRenderer runs one unit along z, as in Unity.
        [SerializeField] private Vector3[] m_Positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
        [SerializeField] private float m_WidthMultiplier = 1f;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;
        [SerializeField] private LineAlignment m_Alignment = LineAlignment.View;
        [SerializeField] private LineTextureMode m_TextureMode = LineTextureMode.Stretch;
        [SerializeField] private bool m_UseWorldSpace = true;

        /// <summary>Growing keeps the positions there are and adds zeros.</summary>
        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] positions = new Vector3[value];
                Array.Copy(m_Positions, positions, Math.Min(value, m_Positions.Length));
                m_Positions = positions;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public float widthMultiplier
        {
            get { return m_WidthMultiplier; }
            set { m_WidthMultiplier = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        public LineAlignment alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public LineTextureMode textureMode
        {
            get { return m_TextureMode; }
            set { m_TextureMode = value; }
        }

        /// <summary>Whether the positions are world points rather than local to the transform.</summary>
        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }
    }
}
