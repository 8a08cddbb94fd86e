// An ability object acts or moves on its own.
public class ObjectUpdateAdjustment : TierOneAdjustment
{
}
