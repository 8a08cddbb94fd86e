/// <summary>
/// Archetype and job names that JobsMeta.RefreshMaps keys its maps by; Random is each enum's zero
/// default.
/// </summary>
public static class JobUtility
{
    public enum ArchetypeEnum
    {
        Random,
        Fighter,
        Rogue,
        Ranger,
        Mage,
        Forbidden,
        MBTeam,
    }

    public enum JobEnum
    {
        Random,
        Knight,
        Berserker,
        Thief,
        Archer,
        Wizard,
        Necromancer,
    }
}
