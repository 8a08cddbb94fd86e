using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The game's abilities. The list is what is saved and sent; the map is rebuilt from it.
/// </summary>
public class AbilitiesMeta
{
    public List<AbilityMeta> abilities = new List<AbilityMeta>();

    [XmlIgnore]
    public Dictionary<AbilityUtility.AbilityEnum, AbilityMeta> abilityMap;

    public void RefreshMap()
    {
        abilityMap = new Dictionary<AbilityUtility.AbilityEnum, AbilityMeta>();
        foreach (AbilityMeta ability in abilities)
        {
            abilityMap[ability.abilityType] = ability;
        }
    }
}
