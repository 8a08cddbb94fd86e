// The damage summed under one breakdown key.
public class DamageBreakdownValue
{
    public float damage;
}
