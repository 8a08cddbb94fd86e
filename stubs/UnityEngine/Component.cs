// Stand-in for the Unity engine: Component, what a GameObject carries. It also keeps the lifecycle
// state the player loop needs (awake, live between OnEnable and OnDisable, started).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool live;
        internal bool started;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        // Live while awake, not being destroyed, enabled and active in the hierarchy; OnEnable and
        // OnDisable mark the changes.
        internal void UpdateLive()
        {
            bool wanted = awoken && !destroying && owner.activeInHierarchy && (!(this is Behaviour behaviour) || behaviour.enabledFlag);
            if (wanted == live) return;
            live = wanted;
            Messages.Send(this, wanted ? "OnEnable" : "OnDisable");
        }

        // DestroyImmediate has marked it as being destroyed, which ends its live state.
        internal override void DestroyNow()
        {
            UpdateLive();
            if (awoken) Messages.Send(this, "OnDestroy");
            owner.components.Remove(this);
            destroyed = true;
        }
    }
}
