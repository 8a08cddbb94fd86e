// Stand-in for the Unity engine: a pointer handler interface. The host or a test calls it, as
// Unity's EventSystem would.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
