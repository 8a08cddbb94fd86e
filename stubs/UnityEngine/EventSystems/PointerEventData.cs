// Stand-in for the Unity engine: the pointer event handed to the pointer and drag handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>
        /// The stand-in's own constructor: Unity's takes the EventSystem, which the stand-in
        /// doesn't have; the host or a test builds the event itself.
        /// </summary>
        public PointerEventData()
        {
        }

        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; }
    }
}
