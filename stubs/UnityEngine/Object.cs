// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine owns. A
// destroyed object compares equal to null ("fake null"); Instantiate deep-copies an object tree the
// way Unity's serializer would; Destroy waits for the end of the frame, DestroyImmediate does not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceId;
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

        private readonly int instanceId = ++lastInstanceId;
        private string objectName = "";
        // Set when destruction begins, so OnDisable/OnDestroy handlers can't destroy the object twice.
        internal bool destroying;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

        public override int GetHashCode() => instanceId;

        // As in Unity: a destroyed object equals null, but two distinct destroyed objects are not equal.
        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null) return (object)y == null || y.destroyed;
            if ((object)y == null) return x.destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => exists != null;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        public static void Destroy(Object obj)
        {
            if (obj != null && !pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null || obj.destroying) return;
            obj.destroying = true;
            obj.DestroyNow();
        }

        // Only root objects are kept, as in Unity: a scene load destroys every other root.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            gameObject.keptOnLoad = true;
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        // End of frame. Destroys asked for by OnDestroy handlers are done in the same pass.
        internal static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch) DestroyImmediate(obj);
            }
        }

        internal static void ForgetPendingDestroys() => pendingDestroys.Clear();

        private static Object Clone(Object original, Transform parent)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // The scripts only copy object trees (a GameObject, or a component standing for its object).
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CopyObjects(source, copies);
            // A snapshot: copying the fields adds the plain objects they hold to copies.
            foreach (KeyValuePair<object, object> pair in copies.ToArray())
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                if (pair.Key is Behaviour enabled) ((Behaviour)pair.Value).enabledFlag = enabled.enabledFlag;
                CopyFields(pair.Key, pair.Value, copies);
            }

            copy.name = source.name + "(Clone)";
            Transform transform = copy.transform;
            if (parent == null)
            {
                // Without a parent the copy keeps the original's place in the world.
                transform.position = source.transform.position;
                transform.rotation = source.transform.rotation;
            }
            else
            {
                // With one, the local values are kept relative to the new parent.
                transform.SetParentRaw(parent);
            }

            // Awake and OnEnable only now, when every copied field is in place.
            GameObject.Refresh(copy);
            return (Object)copies[original];
        }

        private static GameObject CopyObjects(GameObject original, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name);
            copy.active = original.active;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.CopyLocalFrom(original.transform);
            foreach (Component component in original.components)
            {
                if (component is Transform) continue;
                Component added = (Component)Activator.CreateInstance(component.GetType(), nonPublic: true);
                copy.Attach(added);
                copies[component] = added;
            }
            foreach (Transform child in original.transform.children)
            {
                CopyObjects(child.gameObject, copies).transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> copies)
        {
            foreach (FieldInfo field in CopiedFields(from.GetType())) field.SetValue(to, CopyValue(field.GetValue(from), copies));
        }

        // The engine's own fields (object identity, owner, lifecycle) are not copied; the engine's
        // components (UI, renderers, ...) keep all their state; scripts only what Unity serializes.
        // Worked out once per type.
        private static FieldInfo[] CopiedFields(Type copied)
        {
            if (copiedFields.TryGetValue(copied, out FieldInfo[] fields)) return fields;
            var found = new List<FieldInfo>();
            for (Type type = copied; type != null && type != typeof(Object) && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine || IsSerialized(field)) found.Add(field);
                }
            }
            return copiedFields[copied] = found.ToArray();
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object obj) return copies.TryGetValue(obj, out object inside) ? inside : obj;
            // Listeners added at run time are not serialized, so the copy's event starts empty.
            if (IsUnityEvent(type)) return Activator.CreateInstance(type, nonPublic: true);
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            if (type.IsValueType && (type.Assembly == typeof(Object).Assembly || IsSystem(type))) return value;
            if (copies.TryGetValue(value, out object done)) return done;

            if (value is Array array && array.Rank == 1)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                copies[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                copies[value] = listCopy;
                foreach (object item in (IList)value) listCopy.Add(CopyValue(item, copies));
                return listCopy;
            }
            // Other framework objects (dictionaries, sets, ...) are only reached through the engine's
            // own components, which keep them as they are.
            if (IsSystem(type)) return value;

            object copy = CreateInstance(type);
            copies[value] = copy;
            CopyFields(value, copy, copies);
            return copy;
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized], not readonly, of a type it can
        // serialize. Other fields keep what the copy's constructor gave them.
        private static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                && IsSerializable(field.FieldType);
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type) || IsUnityEvent(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(type.GetGenericArguments()[0]);
            if (type.Assembly == typeof(Object).Assembly) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && !IsSystem(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            return !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(type);
        }

        private static bool IsUnityEvent(Type type) => typeof(UnityEventBase).IsAssignableFrom(type);

        private static bool IsSystem(Type type) => type.Namespace != null && type.Namespace.StartsWith("System");

        // Like Unity's serializer: the parameterless constructor if there is one, else none at all.
        private static object CreateInstance(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null || type.IsValueType ? Activator.CreateInstance(type, nonPublic: true) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
