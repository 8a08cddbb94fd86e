/// <summary>
/// The game data of one passive (a job's, or a gender's: Swole, Fancy), shown in its tooltip.
/// </summary>
public class PassiveMeta : TooltipMeta
{
    public AbilityUtility.PassiveEnum passiveType;
}
