// Stand-in for the Unity engine: the base of the renderers. It holds what is set on it (materials,
// property block, shadow settings, enabled) and draws nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_ReceiveShadows = true;
        [SerializeField] private ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        // Replaced, never changed in place, so a copied renderer never shares changes.
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool m_ForceRenderingOff;
        private MaterialPropertyBlock m_Properties = new MaterialPropertyBlock();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>Hides the renderer without disabling it.</summary>
        public bool forceRenderingOff
        {
            get { return m_ForceRenderingOff; }
            set { m_ForceRenderingOff = value; }
        }

        public bool receiveShadows
        {
            get { return m_ReceiveShadows; }
            set { m_ReceiveShadows = value; }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return m_CastShadows; }
            set { m_CastShadows = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                Material[] all = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                all[0] = value;
                m_Materials = all;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }

        /// <summary>
        /// This renderer's own copies of its materials, as in Unity: made on the first read from
        /// the shared ones and put in their place, so later reads and sharedMaterials return the
        /// same copies. Destroying them is the caller's job.
        /// </summary>
        public Material[] materials
        {
            get
            {
                Material[] own = new Material[m_Materials.Length];
                for (int i = 0; i < own.Length; i++)
                {
                    Material shared = m_Materials[i];
                    own[i] = shared;
                    if (shared != null && !ReferenceEquals(shared.instanceOwner, this))
                    {
                        own[i] = new Material(shared);
                        own[i].name = shared.name + " (Instance)";
                        own[i].instanceOwner = this;
                    }
                }
                m_Materials = own;
                return (Material[])own.Clone();
            }
        }

        /// <summary>Stores a copy of the block's values.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            MaterialPropertyBlock stored = new MaterialPropertyBlock();
            stored.CopyFrom(properties);
            m_Properties = stored;
        }

        /// <summary>Replaces the block's values with the stored ones.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            properties.CopyFrom(m_Properties);
        }
    }
}
