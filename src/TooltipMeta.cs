/// <summary>
/// What a tooltip shows of a thing: its name, its description and its icon.
/// </summary>
public class TooltipMeta
{
    public string name;
    public string description;
    public SpriteRef tooltipIcon;
}
