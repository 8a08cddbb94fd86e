// Stand-in for the Unity engine: a grid layout group; it holds its settings and lays nothing out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1
        }

        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;

        public Constraint constraint
        {
            get { return m_Constraint; }
        }

        /// <summary>Columns (or rows) the constraint fixes; at least 1, as in Unity.</summary>
        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }
}
