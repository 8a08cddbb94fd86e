// Stand-in for the Unity engine: GameObject, a named node of the scene tree holding components. Its
// transform is always a RectTransform, so UI casts succeed. Objects made by `new` are in the scene;
// those Resources loads from a prefab are templates outside it (not found, never sent messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // The scene's root transforms in order; every scene object is under one of them.
        internal static readonly List<Transform> roots = new List<Transform>();

        internal readonly List<Component> components = new List<Component>();
        private readonly RectTransform rectTransform = new RectTransform();
        internal bool active = true;
        internal readonly bool inScene;
        internal bool keptOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            Attach(rectTransform);
            if (inScene) roots.Add(rectTransform);
        }

        public Transform transform => rectTransform;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (rectTransform.parent == null || rectTransform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { required.m_Type0, required.m_Type1 })
                {
                    // An abstract requirement (Graphic) can only be met by a concrete component added
                    // by hand, so it is left alone here.
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            // Every object already carries its (Rect)Transform.
            if (typeof(Transform).IsAssignableFrom(componentType)) return rectTransform;
            var component = (Component)Activator.CreateInstance(componentType, nonPublic: true);
            Attach(component);
            if (inScene && activeInHierarchy)
            {
                component.awoken = true;
                Messages.Send(component, "Awake");
                component.UpdateLive();
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T match) found.Add(match);
            }
            return found.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        // Depth first, this object first; inactive objects only when asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (Component component in TreeComponents())
            {
                if (component is T match && (includeInactive || component.gameObject.activeInHierarchy)) found.Add(match);
            }
            return found.ToArray();
        }

        // "a/b/c" finds c whose parent is b whose parent is a; a leading "/" pins the path to a root.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (Component component in SceneComponents())
            {
                if (component is Transform transform && transform.gameObject.activeInHierarchy && Matches(transform, path, fromRoot))
                {
                    return transform.gameObject;
                }
            }
            return null;
        }

        private static bool Matches(Transform transform, string[] path, bool fromRoot)
        {
            for (int i = path.Length - 1; i >= (fromRoot ? 1 : 0); i--)
            {
                if (transform == null || transform.gameObject.name != path[i]) return false;
                transform = transform.parent;
            }
            return !fromRoot || transform == null;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        // Every component of the scene, depth first in hierarchy order, as a snapshot the caller may
        // change the scene under.
        internal static List<Component> SceneComponents()
        {
            var found = new List<Component>();
            foreach (Transform root in roots) root.gameObject.Collect(found);
            return found;
        }

        // This object's components and those of every object below it, in the same order.
        private List<Component> TreeComponents()
        {
            var found = new List<Component>();
            Collect(found);
            return found;
        }

        private void Collect(List<Component> found)
        {
            found.AddRange(components);
            foreach (Transform child in rectTransform.children) child.gameObject.Collect(found);
        }

        // Sends what Unity would after the object's state changed: Awake to components newly active
        // (to all of them first), then OnEnable or OnDisable where a component's live state changed.
        internal static void Refresh(GameObject root)
        {
            if (!root.inScene) return;
            List<Component> found = root.TreeComponents();
            foreach (Component component in found)
            {
                if (!component.awoken && !component.destroying && component.gameObject.activeInHierarchy)
                {
                    component.awoken = true;
                    Messages.Send(component, "Awake");
                }
            }
            foreach (Component component in found) component.UpdateLive();
        }

        // OnDisable for everything live in the tree (being destroyed ends it), then OnDestroy for
        // everything that was awake; only then is the tree gone.
        internal override void DestroyNow()
        {
            List<Component> found = TreeComponents();
            foreach (Component component in found)
            {
                component.destroying = true;
                component.gameObject.destroying = true;
            }
            foreach (Component component in found) component.UpdateLive();
            foreach (Component component in found)
            {
                if (component.awoken) Messages.Send(component, "OnDestroy");
            }
            rectTransform.Siblings.Remove(rectTransform);
            foreach (Component component in found)
            {
                component.destroyed = true;
                component.gameObject.destroyed = true;
            }
        }
    }
}
