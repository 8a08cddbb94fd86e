// Stand-in for the Unity engine: per-renderer property values laid over the shared material.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value)
        {
            values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            values[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            values[name] = value;
        }

        public void Clear()
        {
            values.Clear();
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            foreach (KeyValuePair<string, object> value in other.values)
            {
                values[value.Key] = value.Value;
            }
        }
    }
}
