// Stand-in for the Unity engine: draws a ParticleSystem's particles (the stand-in draws nothing).
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private ParticleSystemRenderMode m_RenderMode = ParticleSystemRenderMode.Billboard;

        public ParticleSystemRenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }
    }
}
