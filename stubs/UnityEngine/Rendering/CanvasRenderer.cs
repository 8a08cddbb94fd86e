// Stand-in for the Unity engine: draws a UI Graphic; it holds the alpha the Graphic is shown with,
// on top of its color.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        private float m_Alpha = 1f;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }
    }
}
