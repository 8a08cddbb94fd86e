// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts. The player loop
// (EngineLoop) calls their messages by name; nothing else of Unity's MonoBehaviour is used.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
