// Stand-in for the Unity engine: calls Unity's messages (Awake, Start, Update, ...) by name, as the
// engine does, whether the script declares them public or private, in its own class or a base class.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Component target, string message)
        {
            MethodInfo method = Find(target.GetType(), message);
            if (method != null) Call(method, target);
        }

        // A parameterless method of a script (an instance message, or a static when target is null).
        internal static void Call(MethodInfo method, object target)
        {
            try
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                // Unity logs a script's exception and goes on with the other scripts.
                Debug.LogException(e);
            }
        }

        // The most derived declaration wins, so a method hidden with `new` replaces its base's.
        private static MethodInfo Find(Type type, string message)
        {
            if (methods.TryGetValue((type, message), out MethodInfo method)) return method;
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            methods[(type, message)] = method;
            return method;
        }
    }
}
