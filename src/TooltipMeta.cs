/// <summary>
/// What a tooltip shows of a thing beside its text: its icon.
/// </summary>
public class TooltipMeta
{
    public SpriteRef tooltipIcon;
}
