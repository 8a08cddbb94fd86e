/// <summary>An entity drawn as a sprite (the tile cursor carries one).</summary>
public class EntityDisplaySprite : EntityDisplay
{
}
