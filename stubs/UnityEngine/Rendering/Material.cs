// Stand-in for the Unity engine: a material holds its shader, render queue and the property
// values set on it; it draws nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>The renderer whose `materials` made this copy, so it hands it out again.</summary>
        internal Renderer instanceOwner;

        // For Resources' blank placeholder material.
        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, object> property in source.properties)
            {
                properties[property.Key] = property.Value;
            }
        }

        public Shader shader { get; set; }

        // The stand-in's shaders carry no queue of their own, so every material starts opaque.
        public int renderQueue { get; set; } = (int)RenderQueue.Geometry;

        /// <summary>The "_Color" property, white until set (as Unity's shaders declare it).</summary>
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string name)
        {
            return name == "_Color" || properties.ContainsKey(name);
        }

        public void SetColor(string name, Color value)
        {
            properties[name] = value;
        }

        public Color GetColor(string name)
        {
            object value;
            if (properties.TryGetValue(name, out value))
            {
                return (Color)value;
            }
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) ? (float)value : 0f;
        }
    }
}
