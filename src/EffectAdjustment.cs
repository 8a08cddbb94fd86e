using System.Xml.Serialization;

// An effect lands on the adjusted entity.
public class EffectAdjustment : TierTwoAdjustment
{
    public Effect effect = new Effect();
    // The entity the effect lands on, set by the simulation when it applies the adjustment.
    [XmlIgnore]
    public EntitySerializable parent;
}
