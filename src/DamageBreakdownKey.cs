// Who hit whom with what. Equal keys sum into one line of a score's history.
public class DamageBreakdownKey
{
    public int attackerId;
    public int defenderId;
    public DamageOriginTypeKey damageOrigin = new DamageOriginTypeKey();

    public override bool Equals(object obj)
    {
        return obj is DamageBreakdownKey other && other.attackerId == attackerId && other.defenderId == defenderId && other.damageOrigin.Equals(damageOrigin);
    }

    public override int GetHashCode()
    {
        return (attackerId * 397 ^ defenderId) * 397 ^ damageOrigin.GetHashCode();
    }
}
