// The unit dies.
public class DeathAdjustment : TierThreeAdjustment
{
}
