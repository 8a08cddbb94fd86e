using System.Collections.Generic;
using System.Xml.Serialization;

// One step of a turn: the adjustments it makes, keyed by the entity they adjust.
public class MiniEvent
{
    [XmlIgnore]
    public Dictionary<int, TierOneAdjustment> tierOneAdjustments = new Dictionary<int, TierOneAdjustment>();
    [XmlIgnore]
    public Dictionary<int, List<TierTwoAdjustment>> tierTwoAdjustments = new Dictionary<int, List<TierTwoAdjustment>>();
    [XmlIgnore]
    public Dictionary<int, TierThreeAdjustment> tierThreeAdjustments = new Dictionary<int, TierThreeAdjustment>();
    // The serialized form: every adjustment of the step, in order.
    public List<Adjustment> adjustments = new List<Adjustment>();

    // Files the serialized adjustments by tier and entity, after a load.
    public void RefreshMaps()
    {
        tierOneAdjustments.Clear();
        tierTwoAdjustments.Clear();
        tierThreeAdjustments.Clear();
        foreach (Adjustment adjustment in adjustments)
        {
            adjustment.RefreshMaps();
            if (adjustment is TierOneAdjustment one) tierOneAdjustments[adjustment.entityId] = one;
            else if (adjustment is TierThreeAdjustment three) tierThreeAdjustments[adjustment.entityId] = three;
            else if (adjustment is TierTwoAdjustment two)
            {
                if (!tierTwoAdjustments.TryGetValue(adjustment.entityId, out List<TierTwoAdjustment> list)) tierTwoAdjustments[adjustment.entityId] = list = new List<TierTwoAdjustment>();
                list.Add(two);
            }
        }
    }
}
