// Stand-in for the Unity engine: Behaviour, a component that can be switched on and off. Switching it
// while its object is active sends OnEnable or OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                UpdateLive();
            }
        }
    }
}
