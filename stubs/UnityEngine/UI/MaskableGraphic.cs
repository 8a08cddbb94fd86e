// Stand-in for the Unity engine: a Graphic that a mask can clip (the stand-in draws nothing, so
// it adds nothing).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
