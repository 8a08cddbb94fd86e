// Stand-in for the Unity engine, and the stand-in's own (not Unity's): the player loop, run by the
// host or a test. One Frame: on the first frame (or the first after Reset) the
// [RuntimeInitializeOnLoadMethod] statics, all but AfterSceneLoad ones before the pending scene load
// and those after it, as Unity runs them around the first scene; the pending scene load; Start for
// behaviours not started yet; FixedUpdate in fixed 0.02 s steps for the time gathered; Update;
// LateUpdate; then the destroys asked for during the frame; then the input edges are cleared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Unity's order of the load types before the first scene; AfterSceneLoad comes after it.
        private static readonly RuntimeInitializeLoadType[] initializeOrder =
        {
            RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
            RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad,
            RuntimeInitializeLoadType.AfterSceneLoad,
        };

        private static bool initialized;
        // The [RuntimeInitializeOnLoadMethod] statics, found on the first frame only: the scripts'
        // assemblies stay the same for the whole run, however often Reset starts the loop again.
        private static List<(RuntimeInitializeLoadType, MethodInfo)> initializers;
        // Time gathered that the fixed steps have not used up yet.
        private static double fixedTimeLeft;

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            bool first = !initialized;
            initialized = true;
            if (first) RunInitializers(afterSceneLoad: false);
            SceneManager.LoadPending();
            if (first) RunInitializers(afterSceneLoad: true);

            // One walk of the scene for the whole frame: what the scripts make during it is not
            // started, so it would wait for the next frame's Start anyway.
            List<Component> components = GameObject.SceneComponents();
            foreach (Component component in components)
            {
                if (component.started || !component.live) continue;
                component.started = true;
                Messages.Send(component, "Start");
            }
            for (fixedTimeLeft += deltaTime; fixedTimeLeft >= Time.fixedDeltaTime; fixedTimeLeft -= Time.fixedDeltaTime)
            {
                Time.inFixedStep = true;
                SendToStarted(components, "FixedUpdate");
                Time.inFixedStep = false;
            }
            SendToStarted(components, "Update");
            SendToStarted(components, "LateUpdate");

            Object.DestroyPending();
            Input.EndFrame();
        }

        public static void Run(int maxFrames = int.MaxValue, float deltaTime = 1f / 60f)
        {
            for (int frame = 0; frame < maxFrames && !Application.quitRequested; frame++) Frame(deltaTime);
        }

        // For tests: every scene object destroyed at once (OnDisable, OnDestroy), and the loop's,
        // input's, time's and scenes' state back to the start.
        public static void Reset()
        {
            // A handler may make new objects while being destroyed; they go too.
            while (GameObject.roots.Count > 0) Object.DestroyImmediate(GameObject.roots[0].gameObject);
            Object.ForgetPendingDestroys();
            Resources.ForgetLoaded();
            SceneManager.Reset();
            Input.Reset();
            Time.Reset();
            Application.quitRequested = false;
            initialized = false;
            fixedTimeLeft = 0;
        }

        private static void SendToStarted(List<Component> components, string message)
        {
            foreach (Component component in components)
            {
                // Checked at the call, since an earlier script may have switched this one off.
                if (component.started && component.live) Messages.Send(component, message);
            }
        }

        private static void RunInitializers(bool afterSceneLoad)
        {
            initializers ??= FindInitializers();
            foreach ((RuntimeInitializeLoadType loadType, MethodInfo method) in initializers)
            {
                if ((loadType == RuntimeInitializeLoadType.AfterSceneLoad) == afterSceneLoad) Messages.Call(method, null);
            }
        }

        // In Unity's order of their load types.
        private static List<(RuntimeInitializeLoadType, MethodInfo)> FindInitializers()
        {
            var methods = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (Assembly assembly in ScriptAssemblies())
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null) methods.Add((attribute.loadType, method));
                    }
                }
            }
            return methods.OrderBy(m => Array.IndexOf(initializeOrder, m.Item1)).ToList();
        }

        // The assemblies compiled against the engine, including those only referenced so far (the
        // game's scripts may not be loaded yet when the first frame runs).
        private static List<Assembly> ScriptAssemblies()
        {
            string engine = typeof(Object).Assembly.GetName().Name;
            var seen = new HashSet<string>();
            var scripts = new List<Assembly>();
            var waiting = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (waiting.Count > 0)
            {
                Assembly assembly = waiting.Dequeue();
                if (!seen.Add(assembly.FullName)) continue;
                AssemblyName[] references = assembly.GetReferencedAssemblies();
                if (!references.Any(reference => reference.Name == engine)) continue;
                scripts.Add(assembly);
                foreach (AssemblyName reference in references)
                {
                    if (!seen.Contains(reference.FullName)) waiting.Enqueue(Assembly.Load(reference));
                }
            }
            return scripts;
        }
    }
}
