using System.Collections.Generic;
using System.Xml.Serialization;

// One player's score: the damage their units dealt and took, by attacker, defender and origin.
public class ScoreEntry
{
    // One history line, the serialized form of the histories.
    public class Line
    {
        public DamageBreakdownKey key = new DamageBreakdownKey();
        public DamageBreakdownValue value = new DamageBreakdownValue();
    }

    [XmlIgnore]
    public Dictionary<DamageBreakdownKey, DamageBreakdownValue> damageHistory = new Dictionary<DamageBreakdownKey, DamageBreakdownValue>();
    [XmlIgnore]
    public Dictionary<DamageBreakdownKey, DamageBreakdownValue> damageTakenHistory = new Dictionary<DamageBreakdownKey, DamageBreakdownValue>();
    public List<Line> dealtLines = new List<Line>();
    public List<Line> takenLines = new List<Line>();

    // Adds damage under its key in one of the histories.
    public static void Add(Dictionary<DamageBreakdownKey, DamageBreakdownValue> history, DamageBreakdownKey key, float damage)
    {
        if (!history.TryGetValue(key, out DamageBreakdownValue value)) history[key] = value = new DamageBreakdownValue();
        value.damage += damage;
    }

    // Rebuilds the histories from their lines, after a load.
    public void RefreshMaps()
    {
        damageHistory.Clear();
        damageTakenHistory.Clear();
        foreach (Line line in dealtLines) damageHistory[line.key] = line.value;
        foreach (Line line in takenLines) damageTakenHistory[line.key] = line.value;
    }
}
