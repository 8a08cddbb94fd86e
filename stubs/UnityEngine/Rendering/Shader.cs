// Stand-in for the Unity engine: a shader is only its name; the stand-in has every shader.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>The stand-in's own public constructor, for Resources' blank placeholders.</summary>
        public Shader()
        {
        }

        /// <summary>The same Shader for the same name, as in Unity.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }
}
