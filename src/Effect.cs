// An effect that lies on a unit.
public class Effect
{
    public int effectId;
    public EffectUtility.EffectEnum effectType;

    // The text shown over the unit: the name of the first effect on it that the rules let announce
    // itself, else null.
    public static string OverheadText(BattleUnitSerializable unit, BattleRules rules)
    {
        foreach (Effect effect in unit.effects)
        {
            if (rules.announcedEffects.Contains(effect.effectType)) return effect.effectType.ToString();
        }
        return null;
    }
}
