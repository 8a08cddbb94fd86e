// What ends an entity's part in the battle, played at the end of the turn.
public class TierThreeAdjustment : Adjustment
{
}
