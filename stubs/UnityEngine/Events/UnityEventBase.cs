// Stand-in for the Unity engine: the base of every UnityEvent, holding the listeners added at run
// time (the stand-in has no inspector-set ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
    }
}
