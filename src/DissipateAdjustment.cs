// An ability object leaves the board.
public class DissipateAdjustment : TierOneAdjustment
{
}
