/// <summary>
/// The game data of one effect: the icon shown for it and the particle played when it lands.
/// </summary>
public class EffectMeta : TooltipMeta
{
    public EffectUtility.EffectEnum effectType;
    public SpriteRef effectIcon;
    public string effectAdjustmentParticlePath;
}
