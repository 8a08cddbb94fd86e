using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The game's passives. The list is what is saved and sent; the map is rebuilt from it.
/// </summary>
public class PassivesMeta
{
    public List<PassiveMeta> passives = new List<PassiveMeta>();

    [XmlIgnore]
    public Dictionary<AbilityUtility.PassiveEnum, PassiveMeta> passiveMap;

    public void RefreshMap()
    {
        passiveMap = new Dictionary<AbilityUtility.PassiveEnum, PassiveMeta>();
        foreach (PassiveMeta passive in passives)
        {
            passiveMap[passive.passiveType] = passive;
        }
    }
}
