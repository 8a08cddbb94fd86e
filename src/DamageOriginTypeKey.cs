// What a hit came from: an ability, or an effect. Equal when they name the same origin.
public class DamageOriginTypeKey
{
    public bool fromEffect;
    public AbilityUtility.AbilityEnum abilityType;
    public EffectUtility.EffectEnum effectType;

    public string GetTypeString()
    {
        return fromEffect ? effectType.ToString() : abilityType.ToString();
    }

    public override bool Equals(object obj)
    {
        return obj is DamageOriginTypeKey other && other.GetTypeString() == GetTypeString() && other.fromEffect == fromEffect;
    }

    public override int GetHashCode()
    {
        return GetTypeString().GetHashCode() ^ fromEffect.GetHashCode();
    }
}
