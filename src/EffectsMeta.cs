using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The game's effects. The list is what is saved and sent; the map is rebuilt from it.
/// </summary>
public class EffectsMeta
{
    public List<EffectMeta> effects = new List<EffectMeta>();

    [XmlIgnore]
    public Dictionary<EffectUtility.EffectEnum, EffectMeta> effectMap;

    public void RefreshMap()
    {
        effectMap = new Dictionary<EffectUtility.EffectEnum, EffectMeta>();
        foreach (EffectMeta effect in effects)
        {
            effectMap[effect.effectType] = effect;
        }
    }
}
