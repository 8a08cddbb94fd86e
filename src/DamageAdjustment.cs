// A hit on the adjusted entity; a heal is a hit of negative damage.
public class DamageAdjustment : TierTwoAdjustment
{
    // -1 when no unit dealt it.
    public int attackerId = -1;
    public float damage;
    // What the damage came from, for the scores.
    public DamageOriginTypeKey origin = new DamageOriginTypeKey();
    // The defender parried it: it flourishes instead of flashing.
    public bool parried;

    public bool IsHealing()
    {
        return damage < 0;
    }
}
