using System.Collections.Generic;

/// <summary>
/// The game data of one ability: its art, and any further values by name.
/// </summary>
public class AbilityMeta : TooltipMeta
{
    /// <summary>A further value of the ability, kept by name.</summary>
    public class NamedValue
    {
        public string name;
        public string value;
    }

    public AbilityUtility.AbilityEnum abilityType;
    public string modelPath;
    public string particlePath;
    public string particleDissipatePath;
    public List<NamedValue> values = new List<NamedValue>();

    /// <summary>The value of that name, or null when the ability has none.</summary>
    public object Get(string name)
    {
        foreach (NamedValue namedValue in values)
        {
            if (namedValue.name == name)
            {
                return namedValue.value;
            }
        }
        return null;
    }
}
