// What an entity receives in a mini event: hits, heals, effects.
public class TierTwoAdjustment : Adjustment
{
}
