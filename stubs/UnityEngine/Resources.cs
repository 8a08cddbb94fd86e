// Stand-in for the Unity engine: Resources, reading <Application.dataPath>/Resources/<path>.<extension>.
// A .prefab file is a plain text object tree, one object per line: two spaces of indent per depth,
// the name, optionally " : " and the component type names; a leading "-" makes the object inactive.
// It loads as a template outside the scene, which Instantiate copies in. Any other file is a blank
// placeholder asset of the type asked for, named after the file. Missing assets give null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] namespaces = { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems.", "" };
        // As in Unity, loading the same asset again gives the same object.
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return null;
            // A prefab first, so an untyped load of a name that is both gives the prefab.
            IEnumerable<string> files = Directory.GetFiles(folder)
                .Where(file => Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                .OrderBy(file => file.EndsWith(".prefab") ? 0 : 1).ThenBy(file => file, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Object asset = LoadFile(file, typeof(T));
                if (asset != null) return (T)asset;
            }
            return null;
        }

        // A folder gives the assets of its files in name order; a file gives its one asset.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            if (!Directory.Exists(full))
            {
                T single = Load<T>(path);
                return single == null ? new T[0] : new[] { single };
            }
            var assets = new List<T>();
            foreach (string file in Directory.GetFiles(full).OrderBy(file => file, StringComparer.Ordinal))
            {
                Object asset = LoadFile(file, typeof(T));
                if (asset != null) assets.Add((T)asset);
            }
            return assets.ToArray();
        }

        internal static void ForgetLoaded() => loaded.Clear();

        private static Object LoadFile(string file, Type type)
        {
            if (file.EndsWith(".prefab"))
            {
                if (!loaded.TryGetValue((file, typeof(GameObject)), out Object prefab))
                {
                    prefab = LoadPrefab(file);
                    loaded[(file, typeof(GameObject))] = prefab;
                }
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                return typeof(Component).IsAssignableFrom(type) ? ((GameObject)prefab).GetComponent(type) : null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            if (!loaded.TryGetValue((file, type), out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, nonPublic: true);
                asset.name = Path.GetFileNameWithoutExtension(file);
                loaded[(file, type)] = asset;
            }
            return asset;
        }

        private static GameObject LoadPrefab(string file)
        {
            // The last object read at each depth, the parents of the lines below it.
            var parents = new List<GameObject>();
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                if (text.Length == 0) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                bool inactive = text.StartsWith("-");
                string[] parts = text.TrimStart('-').Split(" : ", 2);

                var gameObject = new GameObject(parts[0].Trim(), false);
                if (depth > 0) gameObject.transform.SetParentRaw(parents[depth - 1].transform);
                parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(gameObject);
                if (parts.Length > 1)
                {
                    foreach (string typeName in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        Component component = gameObject.AddComponent(ComponentType(typeName, file));
                        // A model's renderers carry the default material an imported model comes with.
                        if (component is MeshRenderer || component is SkinnedMeshRenderer)
                        {
                            ((Renderer)component).sharedMaterial = new Material(Shader.Find("Standard"));
                        }
                    }
                }
                gameObject.active = !inactive;
            }
            return parents[0];
        }

        private static Type ComponentType(string name, string file)
        {
            if (componentTypes.TryGetValue(name, out Type found)) return found;
            foreach (string prefix in namespaces)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(prefix + name);
                    if (found != null && typeof(Component).IsAssignableFrom(found))
                    {
                        componentTypes[name] = found;
                        return found;
                    }
                }
            }
            throw new InvalidOperationException(file + ": no component type named " + name);
        }
    }
}
