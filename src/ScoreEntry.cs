using System.Collections.Generic;

// One player's score: the damage their units dealt and took, by attacker, defender and origin.
public class ScoreEntry
{
    public Dictionary<DamageBreakdownKey, DamageBreakdownValue> damageHistory = new Dictionary<DamageBreakdownKey, DamageBreakdownValue>();
    public Dictionary<DamageBreakdownKey, DamageBreakdownValue> damageTakenHistory = new Dictionary<DamageBreakdownKey, DamageBreakdownValue>();

    // Adds damage under its key in one of the histories.
    public static void Add(Dictionary<DamageBreakdownKey, DamageBreakdownValue> history, DamageBreakdownKey key, float damage)
    {
        if (!history.TryGetValue(key, out DamageBreakdownValue value)) history[key] = value = new DamageBreakdownValue();
        value.damage += damage;
    }
}
