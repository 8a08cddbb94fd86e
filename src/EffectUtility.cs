/// <summary>
/// Holds EffectEnum, the four kinds of effect that can lie on a unit.
/// </summary>
public static class EffectUtility
{
    public enum EffectEnum
    {
        Bleed,
        Burn,
        Stun,
        Regen,
    }
}
