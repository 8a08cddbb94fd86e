// The entity uses an ability: it plays that ability's animation.
public class AbilityAdjustment : TierOneAdjustment
{
    public AbilityUtility.AbilityEnum abilityType;
}
